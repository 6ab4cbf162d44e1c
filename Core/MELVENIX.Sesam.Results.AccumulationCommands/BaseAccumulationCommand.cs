/*
 * Base class for the accumulation commands. It provides the shared report type, probability mode
 * and output options, and it reports messages to both the logger and the console. It also wraps
 * command bodies in ExecuteHostedCommandAsync, which gets a command host for the current
 * directory, passes any exception to that host and disposes the host afterwards.
 */
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.Results.Floating.Accumulation;
using MELVENIX.Sesam.Results.Floating.Core;
using McMaster.Extensions.CommandLineUtils;
using McMaster.Extensions.CommandLineUtils.Validation;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Sesam.Connector.Commands;
using Sesam.Connector.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace MELVENIX.Sesam.Results.AccumulationCommands;

/// <summary>
/// Derived commands build their options in their constructors using the Get*Option helpers.
/// </summary>
public abstract class BaseAccumulationCommand : CommandBase
{
    #region properties

    /// <summary>
    /// The setter replaces null with NullLogger, so Log is never null.
    /// </summary>
    [Import(AllowDefault = true)] // required for importing from base class, and optional to facilitate testing
    protected ILogger Log
    {
        get => log;
        set => log = value ?? NullLogger.Instance;
    }

    #endregion properties

    #region methods

    /// <summary>
    /// Each call replaces commandHost. The exception message is printed before the host handles the
    /// exception, and the host is disposed whether or not the body succeeds.
    /// </summary>
    protected async Task ExecuteHostedCommandAsync(Func<Task> command, ICommandHostProvider hostProvider)
    {
        commandHost = hostProvider.GetCommandHost(Directory.GetCurrentDirectory(), false);
        try
        {
            await command();
        }
        catch (Exception exc)
        {
            // log to console
            Out.WriteLine("Unexpected error: {0}", exc.Message);

            commandHost.HandleException(exc);
        }
        finally
        {
            commandHost.Dispose();
        }
    }

    /// <summary>
    /// Writes nothing for an empty sequence. For example, header "Errors" with messages "a" and "b"
    /// gives "Errors:\n- a\n- b".
    /// </summary>
    protected async Task PrintOutErrors(
        string header, IEnumerable<string> errorMessages, LogLevel logLevel = LogLevel.Error)
    {
        if (errorMessages.Any())
        {
            string errorMessage = header + ":\n- " + string.Join("\n- ", errorMessages);
            WriteToLogAndConsole(errorMessage, logLevel);
        }
    }

    /// <summary>
    /// Sends the same text to the logger at the given level and to the command's console output.
    /// </summary>
    protected void WriteToLogAndConsole(string message, LogLevel logLevel = LogLevel.Information)
    {
        Log.Log(logLevel, message);
        Out.WriteLine(message);
    }

    #endregion methods

    #region inheritance

    protected CommandOption<FloatingFlsReportType> GetReportTypeOption() =>
        this.Option<FloatingFlsReportType>("-t|--type <FlsCheckType>",
            "[Required] Type of floating FLS results check.", CommandOptionType.SingleValue)
            .IsRequired();

    protected CommandOption<ProbabilityMode> GetProbabilityModeOption() =>
        this.Option<ProbabilityMode>("-m|--mode <ProbabilityMode>",
            "[Required] Mode of calculating the occurence factor.", CommandOptionType.SingleValue)
            .IsRequired();

    /// <summary>
    /// The file must not exist yet and the path must be legal. When defaultFileName is given, the
    /// default is that name in the current directory.
    /// </summary>
    protected CommandOption<string> GetOutputOption(string description, string defaultFileName = null)
    {
        var outputPath = this.Option<string>($"-o|--output <FILE>", description, CommandOptionType.SingleValue)
            .Accepts(v => v.NonExistingFile().LegalFilePath());
        // Without a default file name, an omitted -o leaves ParsedValue null.
        if (defaultFileName is not null)
            outputPath.DefaultValue = Path.Combine(Environment.CurrentDirectory, defaultFileName);
        return outputPath;
    }

    #endregion inheritance

    #region private members

    /// <summary>
    /// Set only inside ExecuteHostedCommandAsync and disposed there.
    /// </summary>
    private ICommandHost commandHost;

    private ILogger log = NullLogger.Instance;

    #endregion private members
}
