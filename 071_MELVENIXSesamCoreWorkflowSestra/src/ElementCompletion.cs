using MELVENIX.Sesam.Core.Sestra;

namespace MELVENIX.Sesam.Core.Workflow.Sestra
{
    /// <summary>
    /// Element completion of the handling node: each element's properties go down the pipeline as the
    /// base initializes them; the check nodes read the element displacements from the result source.
    /// </summary>
    public class ElementCompletion(IPostProcessingPipeline postProcessingPipeline) : SestraElementCompletionBase(postProcessingPipeline)
    {
    }
}
