/*
 * Adds the Wadam file path and the remove-loads flag to the basic execution context.
 */
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;

public record PressureExecutionContext(string InputFolder, string ExecutionFolder, ILogger Logger, Host Host,
    string WadamFilePath, bool RemoveLoads) : ExecutionContext(InputFolder, ExecutionFolder, Logger, Host);
