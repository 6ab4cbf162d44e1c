namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Uls.ExecutionModel;

/// <summary>
/// Parameters describing a ULS analysis run for a single DLC.
/// </summary>
public record UlsDlcAnalysisParameters(
    string? SimaFolder,
    string? SimaBladedFileName,
    string UlsWorkingDirectory,
    string UlsCommandFile,
    double? LoadFactorStatic,
    double? LoadFactorDynamic,
    string? RunWorkingDirectory = null,
    double? Duration = null,
    double? StartTime = null
);
