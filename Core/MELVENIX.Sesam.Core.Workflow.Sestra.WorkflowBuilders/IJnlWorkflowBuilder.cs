using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.Utilities;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.IO;
using Google.Protobuf.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders
{
    /// <summary>
    /// Represents a contract for building a workflow based on a collection of execution actions.
    /// </summary>
    /// <remarks>Implementations of this interface are responsible for interpreting a sequence of execution
    /// actions and constructing an analysis network node, which represents the programmatically
    /// generate analysis workflow. The specific rules for how actions are processed and how the resulting network 
    /// node is structured depend on the implementation. This interface enables workflow construction from structured 
    /// input parameters, in contrast to text-based inputs such as jnl (JSON Network Language) files,
    /// which is why the name includes the acronym "JNL".</remarks>
    public interface IJnlWorkflowBuilder
    {
        /// <summary>
        /// Turns the commands into analysis network nodes. The result is an IEnumerable, so it may
        /// be lazy and evaluated only when enumerated.
        /// </summary>
        IEnumerable<IAnalysisNetworkNode> BuildWorkflow(IEnumerable<IExecutionAction> commands);
    }
}
