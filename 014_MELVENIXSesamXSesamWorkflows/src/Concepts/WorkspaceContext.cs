using MELVENIX.SesamX.SesamWorkflows.Utilities;
using GALDALOR.HydroD.Analysis;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts;

/// <summary>
/// Immutable context container for workspace setup operations.
/// </summary>
public readonly record struct WorkspaceContext(
    PathBuilder PathBuilder,
    DesignLoadCase Dlc,
    LoadTransferAnalysis LoadTransfer
);
