/*
 * Wraps one command run for the host. The constructor records the start time and writes the run
 * header through LogContent. HandleException logs each failure and rethrows it as an
 * ExceptionWithErrorCode. Dispose writes the end banner with the elapsed time and flushes the
 * Network logger. Program, Version and ReleaseDate are read from the entry assembly passed in, and
 * the reported duration covers construction up to the Dispose call.
 */
using GALDALOR.Sesam.Commons.IO;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.One.Licensing.Thales;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Reflection;
using Sesam.Connector.Interfaces;
using Sesam.Connector.Interfaces.exceptions;
using Network = MELVENIX.Sesam.Core.Workflow.Network;

namespace MELVENIX.Sesam.Core.CLI.Commands;

/// <summary>
/// Implements the provider specific behaviors of an ICommandHost instance.
/// </summary>
public class CommandCommunicationManager : ICommandHost
{
    private readonly ILogger logger;
    private readonly Assembly entryAssembly;
    private readonly DateTime startTime;

    public CommandCommunicationManager(ILogger logger, Assembly entryAssembly)
    {
        // A null logger is replaced by NullLogger so HandleException can call LogError without a
        // null check.
        this.logger = (logger == null) ? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance : logger;
        this.entryAssembly = entryAssembly;
        // Local wall-clock time, taken before the header is written; LogEnd subtracts it from the
        // end time to get the run duration.
        this.startTime = DateTime.Now;
        LogHeader();
    }

    /// <inheritdoc />
    public string Program => entryAssembly.GetProductName();

    /// <inheritdoc />
    public string Version => entryAssembly.GetVersionString();

    /// <inheritdoc />
    public DateTime ReleaseDate => new FileInfo(entryAssembly.Location).CreationTime;

    /// <inheritdoc />
    public void HandleException(Exception e)
    {
        logger.LogError(e, e.Message);
        // An exception that already carries an error code is rethrown as is, so its code is not
        // replaced by one of the generic codes below.
        if (e is ExceptionWithErrorCode) throw e;
        // LicensingException maps to -200 and every other exception to -100. The message is the
        // long time pattern, a tab and a space, then the original message with a trailing period.
        throw new ExceptionWithErrorCode(e, e is LicensingException ? -200 : -100, $"{DateTime.Now.ToString("T")}\t" +
                                                                                   $" {e.Message}.");
    }

    public void Dispose()
    {
        LogEnd();
    }

    private void LogHeader()
    {
        LogContent.LogHeader(startTime);
    }

    private void LogEnd()
    {
        var endTime = DateTime.Now;
        LogContent.LogEnd(endTime);
        // The custom "####" format rounds to whole seconds, so a run of 83.6 s is logged as "84".
        Logger.WriteLine(FormattableString.Invariant($"Total duration (sec): {(endTime - startTime).TotalSeconds:####}"));
        // The TimeSpan "g" format gives the general short form, so the same 83.6 s run prints as
        // "0:01:23.6".
        Logger.WriteLine(FormattableString.Invariant($"Duration: {endTime - startTime:g}"));
        // Flushing here makes sure the end lines are written out before the host goes on to tear
        // down logging.
        Network.Logger.Flush();
    }
}
