using MELVENIX.Sesam.Core.Workflow.Network;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders
{
    /// <summary>
    /// Represents a builder that constructs a sequence of analysis network nodes based on the specified shared state.
    /// </summary>
    public interface IRunTypeBuilder
    {
        /// <summary>
        /// Gets the total number of runs that will be performed for analysis.
        /// </summary>
        /// <remarks>Derived implementations may override the NumberOfRuns with a run-specific value.</remarks>
        int NumberOfRuns { get; }

        /// <summary>
        /// Builds a collection of analysis network nodes using the specified shared workflow state.
        /// </summary>
        /// <param name="sharedState">The shared state containing SESTRA commands and paths required to construct the analysis network nodes.
        /// Cannot be null.</param>
        /// <returns>An enumerable collection of analysis network nodes constructed from the provided shared state.</returns>
        IEnumerable<IAnalysisNetworkNode> Build(UlsSharedWorkflowState sharedState);
    }
}
