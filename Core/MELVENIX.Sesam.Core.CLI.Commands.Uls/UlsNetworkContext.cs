/*
 * Immutable record holding a ULS run's network nodes, its buckling and yield run counts, and a
 * reconstruction flag.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.Core.Workflow.Network;

namespace MELVENIX.Sesam.Core.CLI.Commands.Uls;

internal sealed record UlsNetworkContext(
    IAnalysisNetworkNode DisplacementHandlingNode,
    IReadOnlyList<IAnalysisNetworkNode> WorkflowNodes,
    int NumberOfBucklingRuns,
    int NumberOfYieldRuns,
    bool IsReconstructionWorkflow);
