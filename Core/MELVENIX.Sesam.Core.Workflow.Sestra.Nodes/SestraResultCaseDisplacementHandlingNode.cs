/*
 * Runs Sestra with a streaming runner whose completion is a
 * ResultCaseDisplacementInstanceAndCompletion. Input checks, pipeline creation and run bookkeeping
 * come from the base node.
 */
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Network;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

public class SestraResultCaseDisplacementHandlingNode : SestraElementDisplacementMappingNode
{
    private IPostProcessingPipeline pipeline;

    public SestraResultCaseDisplacementHandlingNode(
        IDisplacementSourceFactory sestraFactory,
        IPostProcessingPipeline pipeline = null
    )
        : base(sestraFactory, pipeline)
    {
        this.pipeline = pipeline;
    }

    protected override ISestraElementCompletion GetSestraCompletion(
        IPostProcessingPipeline pipeline
    )
    {
        return new ResultCaseDisplacementInstanceAndCompletion(pipeline);
    }

    /// <summary>
    /// The pipeline argument is the base pipeline that Map passes in: the injected one, or the
    /// orchestrator-backed one that Map created.
    /// </summary>
    protected override ISestra GetSestraRunner(
        IDisplacementSourceFactory sestraFactory,
        IPostProcessingPipeline pipeline
    )
    {
        return sestraFactory.CreateStreamingDisplacementRunner(
            pipeline,
            GetSestraCompletion(pipeline)
        );
    }
}
