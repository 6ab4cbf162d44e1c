using System;
using System.Reflection;
using GALDALOR.Sesam.Commons.IO;
using MELVENIX.Sesam.Core.Workflow.Network;

namespace MELVENIX.Sesam.Core.CLI.Commands;

/// <summary>
/// Static class representing the log content
/// </summary>
public static class LogContent
{
    /// <summary>
    /// Handles log header for SCORE execution
    /// </summary>
    /// <param name="time">Time of the header</param>
    public static void LogHeader(DateTime time)
    {
        // Without a context the product name defaults to "Sesam Core", so the header can be
        // written before any context is set.
        var productName = CommandContext.GlobalContext?.ProductName ?? "Sesam Core";
        Logger.WriteLine($"{productName} execution started {time:s}");
        Logger.WriteLine($"{productName}" + $" Version: {Assembly.GetExecutingAssembly().GetLongVersionString()}. Copyright MELVENIX AS");
        Logger.WriteLine("Command line:");
        var context = CommandContext.GlobalContext;
        // Explicit context arguments take priority over the process command line, since an
        // in-process server call has its own arguments.
        if (context?.CommandLineArguments != null)
        {
            Logger.Write("score.exe");
            foreach (var arg in context.CommandLineArguments)
            {
                Logger.Write($" {arg}");
            }
            // This ends the line that was built one argument at a time.
            Logger.WriteLine(string.Empty);
        }
        else
        {
            Logger.WriteLine(Environment.CommandLine);
        }
    }

    /// <summary>
    /// Handles log end for SCORE execution
    /// </summary>
    /// <param name="time">Time of the end log</param>
    public static void LogEnd(DateTime time)
    {
        var productName = CommandContext.GlobalContext?.ProductName ?? "Sesam Core";
        Logger.WriteLine($"{productName} execution ended {time:s}.");
        Logger.Flush();
    }
}
