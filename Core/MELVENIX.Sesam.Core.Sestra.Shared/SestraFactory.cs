/*
 * Builds the displacement runners and the reconstruction constructor behind
 * IDisplacementSourceFactory. Batch and streaming runners receive the same pipeline and completion
 * callback.
 */
using System.ComponentModel.Composition;
using System.Linq;
using MELVENIX.Sesam.Core.Sestra.API;

namespace MELVENIX.Sesam.Core.Sestra.Shared
{
    /// <summary>
    /// MEF exports this class under the interface so callers can resolve it by contract.
    /// </summary>
    [Export(typeof(IDisplacementSourceFactory))]
    public class SestraFactory : IDisplacementSourceFactory
    {
        public ISestra CreateBatchDisplacementRunner(IPostProcessingPipeline pipeline, ISestraElementCompletion displacementCompletion)
        {
            return new SestraBatchDisplacementRunner(pipeline, displacementCompletion);
        }

        public ISestra CreateStreamingDisplacementRunner(IPostProcessingPipeline pipeline, ISestraElementCompletion displacementCompletion)
        {
            return new SestraStreamingDisplacementRunner(pipeline, displacementCompletion);
        }

        public IDisplacementConstructor CreateConstructor(ReconstructionInput input, ISestraElementCompletion timeInstanceCompletion, IPostProcessingPipeline pipeline)
        {
            // The selected external elements are copied to a list before being passed to the
            // streaming listener. The constructor then drives that listener together with the
            // pipeline.
            return new DisplacementConstructor(new SestraStreamingDisplacementListener(input.GetSelectedElementsExternal().ToList(), input.ValidElementTypes, timeInstanceCompletion, null), pipeline);
        }
    }
}
