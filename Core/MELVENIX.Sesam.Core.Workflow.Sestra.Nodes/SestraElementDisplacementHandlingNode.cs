/*
 * Builds the base node's batch runner with an ElementCompletion on the pipeline it is given. Input
 * checks, pipeline creation and run bookkeeping all come from
 * SestraElementDisplacementMappingNode.
 */
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
using MELVENIX.Sesam.Core.Sestra;

public class SestraElementDisplacementHandlingNode
    : SestraElementDisplacementMappingNode
{
    public SestraElementDisplacementHandlingNode(
        IDisplacementSourceFactory sestraFactory
    )
        : base(sestraFactory) { }

    /// <summary>
    /// The base runner setup passes in its stored pipeline, so this completion and the runner share
    /// one pipeline.
    /// </summary>
    protected override ISestraElementCompletion GetSestraCompletion(
        IPostProcessingPipeline pipeline
    )
    {
        return new ElementCompletion(pipeline);
    }
}
