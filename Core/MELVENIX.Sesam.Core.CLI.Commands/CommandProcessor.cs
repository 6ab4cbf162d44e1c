using System;
using System.Collections.Generic;
using MELVENIX.Sesam.Core.Entitlement;
using MELVENIX.Sesam.Core.Workflow.Network;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Configuration;
using System.IO;
using System.Diagnostics;
using MELVENIX.ApplicationVersionManager.Core;
using Sesam.Connector.Interfaces;
using Sesam.Connector.Interfaces.exceptions;
using Sesam.Connector.CLI;
using UnrecognizedCommandParsingException = McMaster.Extensions.CommandLineUtils.UnrecognizedCommandParsingException;

namespace MELVENIX.Sesam.Core.CLI.Commands;


/// <summary>
/// Command processor for SESAM Core commands; specifically used as a part of the SCORE_EXE server to invoke
/// SCORE.EXE functionalities based on given arguments and environment.
/// </summary>
public class CommandProcessor
{
    /// <summary>
    /// Run Sesam.Core.CLI.Command for the given process arguments and processing environment.
    /// </summary>
    /// <param name="args">Process arguments</param>
    /// <param name="commandContext">Command context for the execution</param>
    /// <param name="applicationCompositions">optional: Additional compositions which shall be executed prior to execution. Typically used by a server for initialisation of container type which should be assigned a singleton style. 
    /// <see cref="CommandExecutor.Run"/> </param>
    /// <returns></returns>
    public int Run(string[] args, ICommandContext commandContext, Action<IContainerComposer> applicationCompositions = default)
    {
        // This is set before Program.Run because the header and exit logging read the product name
        // from the global context.
        CommandContext.GlobalContext = commandContext;

        var configurationBuilder = new ConfigurationBuilder();
        var memoryConfigSource = new Microsoft.Extensions.Configuration.Memory.MemoryConfigurationSource
        {
            InitialData = new Dictionary<string, string>
            {
                { "AssemblySearchPattern", "MELVENIX.Sesam.*" }
            }
        };

        configurationBuilder.Add(memoryConfigSource);

        var configuration = configurationBuilder.Build();

        try
        {
            var exitCode = Program.Run(args, configuration, applicationCompositions, true);
            LogExit(exitCode);
            return exitCode;
        }
        catch (ExceptionWithErrorCode e)
        {
            // The error code is returned without calling LogExit here, since the host has already
            // logged the failure.
            return e.ErrorCode;
        }
        catch (UnrecognizedCommandParsingException cmdParsingExc)
        {
            // Note: The only information we have is the program input - which should be logged.
            LogInvalidCLIArgument(-100, cmdParsingExc.Message);
            return -100;
        }
        catch (Exception exception)
        {
            Logger.LogError($"{DateTime.Now:T}\t" +
                            $"Unhandled exception {exception.GetType().Name}: {exception.Message}.");
        }

        // Only an unhandled exception reaches this point, and it always ends with exit code -1.
        var errorExitCode = -1;
        LogExit(errorExitCode);
        return errorExitCode;
    }

    private static void LogInvalidCLIArgument(int exitCode, string errorMessage)
    {
        // This is a relative path, so the log is written to the process's current directory.
        var logFile = "SCORE.MLG";
        if (File.Exists(logFile)) File.Delete(logFile);
        using (var logFileTraceListener = new TextWriterTraceListener(logFile))
        {
            Trace.Listeners.Add(logFileTraceListener);
            LogContent.LogHeader(DateTime.Now);
            Logger.LogError($"The specified command-line argument(s) could not be read: {errorMessage}.");
            // The product name is read without a null check, so this requires GlobalContext to be
            // set, as Run does.
            Logger.LogError($"{DateTime.Now:s}. {CommandContext.GlobalContext.ProductName} execution ended with exit code {exitCode}.");
            LogContent.LogEnd(DateTime.Now);
            // The listener is removed before it is disposed so that later Trace output never
            // reaches a closed writer.
            Trace.Listeners.Remove(logFileTraceListener);
        }
        Logger.Flush();
    }

    private static void LogExit(int exitCode)
    {
        Logger.WriteLine($"{DateTime.Now:s}. {CommandContext.GlobalContext.ProductName} execution ended with exit code {exitCode}.");
        Logger.Flush();
    }
}
