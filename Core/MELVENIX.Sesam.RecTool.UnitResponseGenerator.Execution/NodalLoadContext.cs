/*
 * Carries the settings for a nodal unit-load run, adding the internal node numbers that receive
 * unit loads to the shared execution settings.
 */
using MELVENIX.Sesam.RecTool.Sif;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;

public record NodalLoadContext(string InputFolder, string ExecutionFolder, string OutputFileName,
    int SuperElementNumber, string Prefix, int[] InternalNodeNumbers, bool RemoveLoads, bool Formatted,
    ILogger Logger, Host Host)
    : UnitResponseExecutionContext(InputFolder, ExecutionFolder,  OutputFileName, SuperElementNumber, Prefix, RemoveLoads, Formatted, Logger, Host);
