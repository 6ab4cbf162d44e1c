/*
 * Holds pressure-load settings and derives the input and output Wadam paths from the two folders.
 */
using System.IO;
using MELVENIX.Sesam.RecTool.Sif;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;

public record PressureLoadContext(string InputFolder, string ExecutionFolder, string OutputFileName,
    int SuperElementNumber, string Prefix, int IdofId, bool ExcludeTanks, bool RemoveLoads, bool Formatted,
    ILogger Logger, Host Host) : UnitResponseExecutionContext(InputFolder, ExecutionFolder, OutputFileName,
    SuperElementNumber, Prefix, RemoveLoads, Formatted, Logger, Host)
{
    /// <summary>
    /// Both paths use this one file name, so input and output differ only by folder.
    /// </summary>
    public const string WADAM1_FILE_NAME = "WADAM1.FEM";

    public string InWadamFilePath => Path.Combine(InputFolder, WADAM1_FILE_NAME);
    public string OutWadamFilePath => Path.Combine(ExecutionFolder, WADAM1_FILE_NAME);
    /// <summary>
    /// True when the prefix for IdofId begins with "Ra"; this flag drives the radiation adjustment
    /// in the final Wadam rewrite.
    /// </summary>
    public bool Radiation => AnalysisWorkspace.GetPrefix(IdofId).StartsWith("Ra");
}
