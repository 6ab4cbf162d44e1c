/*
 * Creates the objects that do displacement work: batch or streaming ISestra runners and a
 * reconstruction constructor. Each is given a completion callback and the post-processing
 * pipeline.
 */
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Sestra
{
    public interface IDisplacementSourceFactory
    {
        ISestra CreateBatchDisplacementRunner(IPostProcessingPipeline pipeline,
            ISestraElementCompletion displacementCompletion);

        ISestra CreateStreamingDisplacementRunner(IPostProcessingPipeline pipeline,
            ISestraElementCompletion displacementCompletion);

        IDisplacementConstructor CreateConstructor(ReconstructionInput input,
            ISestraElementCompletion timeInstanceCompletion, IPostProcessingPipeline pipeline);
    }
}
