using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

namespace MELVENIX.Sesam.Core.Workflow.Sestra
{
    /// <summary>
    /// Element completion of the handling node: each element's properties go down the pipeline as the
    /// base initializes them; once the run has stopped, the completion message hands the check nodes the
    /// result source they read the element displacements from.
    /// </summary>
    public class ElementCompletion(IPostProcessingPipeline postProcessingPipeline) : SestraElementCompletionBase(postProcessingPipeline)
    {
        public override void Complete(IDisplacementResultSource resultSource)
        {
            Pipeline.Push(new TimeSeriesCompletedMessage
            {
                NumberOfTimeSteps = resultSource.GetNumberOfTimeSteps(),
                SizeOfTemporaryStorageBytes = resultSource.GetTemporaryFileSizeBytes()
            });
            Pipeline.Push(new ElementDisplacementCompletedMessage(resultSource)
            {
                NumberOfTimeSteps = resultSource.GetNumberOfTimeSteps(),
                ModelInfo = resultSource as IFiniteElementModelInfo
            });
        }
    }
}
