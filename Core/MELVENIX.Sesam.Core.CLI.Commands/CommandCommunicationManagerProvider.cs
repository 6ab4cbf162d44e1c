/*
 * MEF-exported factory with a NonShared policy, so each import gets its own instance. It prepares
 * process-wide logging before a command runs: GetCommandHost recreates SCORE.MLG as a Trace
 * listener, can mirror Trace to the console, and redirects Console.Out and Console.Error into the
 * injected ILogger before returning a CommandCommunicationManager. Dispose undoes these changes.
 * Trace.Listeners and the Console writers are static, so whatever GetCommandHost sets stays in
 * force for the whole process until Dispose runs.
 */
using MELVENIX.Sesam.Core.Workflow.Network;
using Microsoft.Extensions.Logging;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Sesam.Connector.Interfaces;
using ILoggerFactory = Microsoft.Extensions.Logging.ILoggerFactory;

namespace MELVENIX.Sesam.Core.CLI.Commands;

/// <summary>
/// An MEF implementation of a command host provider.
/// </summary>
[PartCreationPolicy(CreationPolicy.NonShared)]
[Export(typeof(ICommandHostProvider))]
public class CommandCommunicationManagerProvider : ICommandHostProvider
{
    private ILogger logger;
    /// <summary>
    /// Holds the file listener added by GetCommandHost so that Dispose can remove and dispose that
    /// exact instance.
    /// </summary>
    private TraceListener logFileTraceListener;
    /// <summary>
    /// Both writers are captured before redirection so Dispose can restore them. They stay null
    /// until GetCommandHost runs, and Dispose checks for that.
    /// </summary>
    private TextWriter originalConsoleOutWriter;
    private TextWriter originalConsoleErrorWriter;

    /// <summary>
    /// Instantiate a CommandCommunicationManagerProvider
    /// </summary>
    /// <param name="logger">ILogger instance injected by MEF container.</param>
    [ImportingConstructor]
    public CommandCommunicationManagerProvider(ILogger logger)
    {
        this.logger = logger;
    }

    /// <inheritdoc />
    public ICommandHost GetCommandHost(string outputPath = null, bool logToConsole = false)
    {
        // A null outputPath falls back to the current directory; for example, "out" becomes
        // "out/SCORE.MLG".
        var logFile = Path.Combine((outputPath ?? Environment.CurrentDirectory), "SCORE.MLG");
        // Any earlier log is deleted so each run starts SCORE.MLG fresh.
        if (File.Exists(logFile)) File.Delete(logFile);
        logFileTraceListener = new TextWriterTraceListener(logFile);
        Trace.Listeners.Add(logFileTraceListener);
        if (logToConsole)
        {
            // This listener is not stored; Dispose finds it later by its type.
            Trace.Listeners.Add(new ConsoleTraceListener());
        }

        // The writers are captured before SetOut and SetError replace them below.
        originalConsoleOutWriter = Console.Out;
        originalConsoleErrorWriter = Console.Error;
        // Written before the redirection, so this line still reaches the real console and not the
        // logger.
        Console.WriteLine($"Detailed execution logs are available at: {logFile}");
        // From here on, console text becomes log entries, one per line: Out at Information and
        // Error at Critical.
        Console.SetOut(new LoggerTextWriter(logger, LogLevel.Information));
        Console.SetError(new LoggerTextWriter(logger, LogLevel.Critical));

        // Created last, so the header written by its constructor comes after the file listener is
        // registered.
        return new CommandCommunicationManager(logger, Assembly.GetEntryAssembly());
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // prevent potentially undisposed ConsoleTraceListener from writing
        for (int i = Trace.Listeners.Count - 1; i >= 0; i--)
        {
            // Walking backwards keeps RemoveAt from shifting entries not yet visited. Every
            // ConsoleTraceListener is removed, including ones added elsewhere.
            if (Trace.Listeners[i] is ConsoleTraceListener)
            {
                Trace.Listeners.RemoveAt(i);
            }
        }

        // The listener is detached before it is disposed, so no later Trace write goes to a closed
        // writer.
        Trace.Listeners.Remove(logFileTraceListener);
        logFileTraceListener?.Dispose();

        // These null checks let Dispose run safely even if GetCommandHost was never called.
        if (originalConsoleOutWriter != null) 
            Console.SetOut(originalConsoleOutWriter);
        if (originalConsoleErrorWriter != null) 
            Console.SetError(originalConsoleErrorWriter);
    }
}
