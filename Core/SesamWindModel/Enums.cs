/*
 * Enumerations stored in the workspace setup file; XmlSerializer writes and reads each value as
 * its member name, except Floating, which appears as FloatingOWT.
 */
namespace SesamWindModel;

public enum WorkspaceType
{
    NotSet,
    Preliminary,
    Detail,
    ULSStatic,
    SesamCoreULS,
    PostProcessing,
    ComputingWorkspace,
    ResultsWorkspace,
    FatigueHotSpotStress,
    MaximumUtilization,
}

public enum AnalysisState
{
    Created,
    Pending,
    Running,
    Completed,
    Aborted,
    Error,
    Faulted,
}

public enum WorkflowType
{
    Design,
    Control,
    LowerBound,
    ConstantWave,
    ConstantWaveConstantWind,
}

public enum StructureType
{
    FIXED,
    Monopile,
    [System.Xml.Serialization.XmlEnum("FloatingOWT")] Floating,
    OnShoreStructure,
}

public enum CoupledAnalysisType
{
    NONE,
    BLADED,
    SIMA,
    CoupledAnalysis,
    /// <summary>
    /// Aliases holding BLADED's and SIMA's values, so either spelling compares equal.
    /// </summary>
    Bladed = BLADED,
    Sima = SIMA,
}
