/*
 * Starts the executable named in the context with its arguments, reads its whole standard output,
 * waits for it to exit, and stores that output and the exit code in the context's Results.
 */
using System;
using System.Diagnostics;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.Sesam.Commons.SesamCommands.GenericAnalysis;

/// <summary>
/// This task is used to execute an executable with its arguments and capture its output
/// </summary>
public class GenericAnalysisTask : ExecutableTaskBase<GenericAnalysisContext>
{
    /// <inheritdoc />
    protected override void ExecuteTask(IScope scope, GenericAnalysisContext data)
    {
        scope.Status = "Executing " + data.Executable;

        Process process = Process.Start(new ProcessStartInfo(data.Executable, data.Arguments)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            CreateNoWindow = true,
        });
        // Reading all output before WaitForExit keeps the child from blocking on a full redirected
        // output pipe.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();

        data.Results = new GenericAnalysisContext.ExecutionResults()
        {
            Output = output,
            ExitCode = process.ExitCode,
        };
        scope.Progress = 1;
        Console.WriteLine(data.Results.Output);
        Console.WriteLine(scope.Status = $"Completed with exit code {process.ExitCode}");

    }
}
