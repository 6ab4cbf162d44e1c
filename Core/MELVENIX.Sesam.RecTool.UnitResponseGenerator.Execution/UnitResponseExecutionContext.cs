using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;

/// <summary>
/// Folders and settings of one execution: the input folder, where it runs, and the host it reports to.
/// </summary>
public record ExecutionContext(string InputFolder, string ExecutionFolder, ILogger Logger, Host Host);

/// <summary>
/// One unit load analysis: its result file name, superelement, file prefix and model options.
/// </summary>
public record UnitResponseExecutionContext(string InputFolder, string ExecutionFolder, string OutputFileName,
    int SuperElementNumber, string Prefix, bool RemoveLoads, bool Formatted, ILogger Logger, Host Host)
    : ExecutionContext(InputFolder, ExecutionFolder, Logger, Host);

/// <summary>
/// The unit line load analysis of the beams with the given cross-section types.
/// </summary>
public record LineLoadsContext(string InputFolder, string ExecutionFolder, string OutputFileName,
    int SuperElementNumber, string Prefix, int[] CrossSectionTypes, string FemFilePath, bool RemoveLoads, bool Formatted,
    ILogger Logger, Host Host)
    : UnitResponseExecutionContext(InputFolder, ExecutionFolder, OutputFileName, SuperElementNumber, Prefix, RemoveLoads, Formatted, Logger, Host);
