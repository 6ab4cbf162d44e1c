/*
 * Base class for runs that process Sestra results, such as reconstruction. The constructor claims
 * SCORE.MLG in the working directory as a Trace listener, can add a console listener, writes the
 * run header and, if progress reporting is on, starts a JSON-lines progress log. Derived classes
 * use the protected helpers to resolve relative paths against the input root, parse JNL command
 * files, validate reconstruction files and check licenses. CloseLogger detaches and disposes the
 * listeners. Dispose checks the license in and closes the progress log, but does not call
 * CloseLogger itself.
 */
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.IO;
using MELVENIX.Sesam.Core.Entitlement;
using MELVENIX.Sesam.Core.ProgressLogger;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Contracts;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Jnl.Parser;
using MELVENIX.Sesam.Core.Workflow.Sestra.Jnl;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.RecTool.RecTool1;
using Sesam.Connector.Interfaces.exceptions;
using Network = MELVENIX.Sesam.Core.Workflow.Network;

namespace MELVENIX.Sesam.Core.CLI.Commands;

/// <summary>
/// Perform a post-processing run (e.g. reconstruction) which are downstream of an execution of
/// a model definition by the Sestra engine.
/// </summary>
public abstract class PostProcessingRun : IProvideWorkProgressInfo, IDisposable
{
    /// <summary>
    /// Set once in the constructor; the path and option properties below all read it.
    /// </summary>
    private readonly PostProcessingAnalysisOptions executionOptions;
    /// <summary>
    /// Both listeners are kept so CloseLogger can remove and dispose them. consoleTraceListener
    /// stays null unless LogToConsole is set.
    /// </summary>
    private TraceListener logFileTraceListener;
    private TraceListener consoleTraceListener;

    /// <summary>
    /// APIs that is expected to return a <see cref="WorkProgressInfo"/> to support a periodic progress report back to 
    /// the API client with details on the execution status. 
    /// </summary>
    /// <returns>WorkProgressInfo instance</returns>
    public abstract WorkProgressInfo GetWorkProgress();

    protected PostProcessingRun(PostProcessingAnalysisOptions executionOptions)
    {
        // This must be assigned first, because WorkingDirectory on the next line reads it.
        this.executionOptions = executionOptions;

        // With WorkingDirectory "work", the log goes to "work/SCORE.MLG". Any earlier copy is
        // deleted so the run starts a fresh file.
        var logFile = Path.Combine(WorkingDirectory, "SCORE.MLG");
        if (File.Exists(logFile)) File.Delete(logFile);
        logFileTraceListener = new TextWriterTraceListener(logFile);
        Trace.Listeners.Add(logFileTraceListener);
        if (this.executionOptions.LogToConsole)
        {
            consoleTraceListener = new ConsoleTraceListener();
            Trace.Listeners.Add(consoleTraceListener);
        }

        // This goes straight to the console, not through Trace, so the user sees where the log is
        // written.
        Console.WriteLine($@"Detailed execution logs are available at: {logFile}");

        // The header is written only after the listeners are registered.
        LogContent.LogHeader(DateTime.Now);

        if (executionOptions.ProgressReporting)
        {
            var progressFile = Path.Combine(WorkingDirectory, "progress.log.jsonl");
            // Sets up the static ProgressLog with a JSON-lines file next to the log. The first
            // entry records progress 0, and Dispose later records progress 1.
            ProgressLog.Initialize(new SerilogProgressLogger(progressFile));
            ProgressLog.Log("Initializing", new { progress = 0 });
        }
    }

    /// <summary>
    /// Working directory for the performed operation.
    /// </summary>
    public string WorkingDirectory => executionOptions?.WorkingDirectory ?? Environment.CurrentDirectory;

    /// <summary>
    /// Degree of parallel execution.
    /// </summary>
    public int DegreeOfParallelism => executionOptions?.DegreeOfParallelism ?? 2;

    /// <summary>
    /// Whether this is a reconstruction workflow.
    /// </summary>
    protected  bool ReconstructionWorkflow => executionOptions?.Reconstruction ?? false;

    /// <summary>
    /// Number of reconstruction threads.
    /// </summary>
    protected int NumberOfReconstructionThreads => executionOptions?.ReconstructionOptions?.NumberOfReconstructionThreads ?? 1;

    /// <summary>
    /// Post-processing analysis options.
    /// </summary>
    protected PostProcessingAnalysisOptions ExecutionOptions => executionOptions; 

    /// <summary>
    /// Terminate Post-Processing Run.
    /// </summary>
    public virtual void Dispose()
    {
        // The license is checked in on every Dispose, whether or not CheckLicense ran during the
        // run.
        EntitlementCheck.CheckInLicense();

        // Uses the same condition as the constructor, so ProgressLog is only closed when this run
        // opened it.
        if (executionOptions.ProgressReporting)
        {
            ProgressLog.Log("Done", new { progress = 1 });
            ProgressLog.Dispose();
        }
    }

    /// <summary>
    /// Log JNL errors for validation.
    /// </summary>
    /// <param name="fileName">Name of the JNL file.</param>
    /// <param name="validationResult">Validation results for the JNL file.</param>
    protected static void LogJnlErrors(string fileName, CommandsValidationResult validationResult)
    {
        // One header line names the file. Then each semantic error gets an optional "Line n:
        // statement" line and a tab-indented "JNL Error:" message line.
        Logger.WriteLine($"Error(s) in JNL file {fileName}:");

        foreach (var semanticError in validationResult.SemanticErrors)
        {
            // Errors with no command context are logged with their message line only.
            if (!Equals(semanticError.CommandContext, null))
            {
                Logger.WriteLine($"Line {semanticError.CommandContext.Line}: {semanticError.CommandContext.Statement}");
            }

            Logger.WriteLine($"\tJNL Error: {semanticError.ErrorMessage}");
        }
    }

    /// <summary>
    /// Check that Core has license for given license feature.
    /// </summary>
    /// <param name="licenseFeature">Given license feature.</param>
    protected static void CheckLicense(string licenseFeature)
    {
        try
        {
            // On success, the message returned by the check is written to the log.
            EntitlementCheck.CheckLicense(licenseFeature, out var msg);
            Logger.WriteLine(msg);
        }
        catch (LicenseException e)
        {
            // The text becomes "<long time>\nLicense check failed:\n<exception message>" and is
            // used both for the log and the rethrown exception.
            var errorText = $"{DateTime.Now:T}\n" +
                            $"License check failed:";
            errorText = $"{errorText}\n" +
                        $"{e.Message}";
            Logger.LogError(errorText);
            // The log is flushed before the throw so the failure is recorded while the exception
            // unwinds.
            Logger.Flush();
            // License failures leave as error code -200, the same code the command host uses for
            // LicensingException.
            throw new ExceptionWithErrorCode(e, -200, errorText);
        }
    }

    /// <summary>
    /// Closes the logger.
    /// </summary>
    protected void CloseLogger()
    {
        // Flushing first lets buffered lines still reach the file before its listener is detached.
        Logger.Flush();
        Trace.Listeners.Remove(logFileTraceListener);
        if (consoleTraceListener != null)
        {
            Trace.Listeners.Remove(consoleTraceListener);
            consoleTraceListener.Dispose();
            consoleTraceListener = null;
        }

        // The file listener is disposed and nulled without a null check, so a second CloseLogger
        // call throws NullReferenceException.
        logFileTraceListener.Dispose();
        logFileTraceListener = null;
    }

    /// <summary>
    /// Loads JNL commands from a file.
    /// </summary>
    /// <param name="commandFilePath">Path to the JNL file.</param>
    /// <returns>Parsed JNL commands</returns>
    protected IEnumerable<IExecutionAction> LoadJnlCommands(string commandFilePath)
    {
        // The path is resolved first, so the existence check, the log lines and any parser error
        // all use the resolved path.
        commandFilePath = GetFilePath(commandFilePath);

        // A missing file raises ArgumentException for the commandFilePath parameter before
        // anything is logged.
        if (!File.Exists(commandFilePath)) throw new ArgumentException("JNL command file does not exist: " + commandFilePath, nameof(commandFilePath));

        using (var fileStream = File.OpenRead(commandFilePath))
        using (var streamReader = new StreamReader(fileStream))
        {
            var commandText = streamReader.ReadToEnd();

            // Blank lines frame the echoed command text in the log.
            Network.Logger.WriteLine(null);
            Network.Logger.WriteLine($"JNL commands loaded from file {commandFilePath}:");
            Network.Logger.WriteLine(commandText);
            Network.Logger.WriteLine(null);

            try
            {
                // The whole text has already been read into a string, so parsing does not depend
                // on the stream that the using blocks close.
                return JnlCommandHelper.ParseCommands(commandText, null, false);

            }
            catch (JnlParserException jnlParserException)
            {
                // Attaches the resolved path so LogJnlParserException can name the file. The bare
                // throw keeps the original stack trace.
                jnlParserException.JnlFile = commandFilePath;
                LogJnlParserException(jnlParserException);
                throw;
            }
        }
    }

    /// <summary>
    /// Gets the full path of a given file path.
    /// </summary>
    /// <param name="filePath">The file path to check.</param>
    /// <returns>Full path of the file</returns>
    protected string GetFilePath(string filePath)
    {
        // Null or empty paths are returned unchanged, so unset optional inputs stay unset when
        // copied in SetReconstructionProperties.
        if (string.IsNullOrEmpty(filePath)) return filePath;
        // For example, "loads/force.txt" with an InputRootDirectory of "in" becomes
        // "in/loads/force.txt", while a rooted path is returned unchanged.
        if (IsRelativePath(filePath))
        {
            return Path.Combine(GetInputRootDirectory(), filePath);
        }
        return filePath;
    }

    /// <summary>
    /// Validates that the reconstruction input Sima files given on input exists.
    /// </summary>
    /// <param name="input">Analysis specification.</param>
    protected void ValidateReconstructionInput(AnalysisSpecification input)
    {
        // Sima load files are all checked before any unit response database. Empty entries are
        // skipped, and the first missing file throws ArgumentException with parameter name "file".
        var files = new List<string>();
        files.Add(input.SimaForcePath);
        files.Add(input.SimaWavePath);
        files.Add(input.SimaWaveComponentsPath);
        files.Add(input.SimaMotionsPath);
        files.Add(input.SimaDriftMotionsPath);

        foreach (var file in files)
        {
            if (!string.IsNullOrEmpty(file))
            {
                if (!File.Exists(GetFilePath(file)))
                {
                    var message = $"The specified Sima load file {GetFilePath(file)} does not exist.";
                    // The message is sent to the Trace listeners, including SCORE.MLG, before the
                    // exception is thrown.
                    Trace.WriteLine(message);
                    throw new ArgumentException(message, nameof(file));
                }
                Network.Logger.WriteLine($@"Reconstruction load file {GetFilePath(file)} successfully found.");
            }
        }

        // The same list is reused for the second group of files, the unit response databases.
        files.Clear();
        files.Add(input.DiffractionUnitResponsesPath);
        files.Add(input.NodalUnitResponsesPath);
        files.Add(input.RadiationRxUnitResponsesPath);
        files.Add(input.RadiationRyUnitResponsesPath);
        files.Add(input.RadiationRzUnitResponsesPath);
        files.Add(input.RadiationTxUnitResponsesPath);
        files.Add(input.RadiationTyUnitResponsesPath);
        files.Add(input.RadiationTzUnitResponsesPath);

        foreach (var file in files)
        {
            if (!string.IsNullOrEmpty(file))
            {
                if (!File.Exists(GetFilePath(file)))
                {
                    var message = $"The specified unit response database file {GetFilePath(file)} does not exist.";
                    Trace.WriteLine(message);
                    throw new ArgumentException(message, nameof(file));
                }
                Network.Logger.WriteLine($@"Reconstruction unit response database file {GetFilePath(file)} successfully found.");
            }
        }
    }

    /// <summary>
    /// Set reconstruction properties from analysis input.
    /// </summary>
    /// <param name="reconstructionInput">Reconstruction input.</param>
    /// <param name="analysisInput">Analysis input specification.</param>
    protected void SetReconstructionProperties(ReconstructionInput reconstructionInput, ReconstructionAnalysisInput analysisInput)
    {
        // Each path is resolved through GetFilePath. The Morison step count, time settings and
        // RecToolInput are copied as they are.
        reconstructionInput.BladedRunPath = GetFilePath(analysisInput.BladedRunPath);
        reconstructionInput.MorisonLoadPath = GetFilePath(analysisInput.MorisonLoadPath);
        reconstructionInput.MorisonLoadNumberOfSteps = analysisInput.MorisonLoadNumberOfSteps;
        reconstructionInput.MorisonLoadTimeDelta = analysisInput.MorisonLoadTimeDelta;
        reconstructionInput.MorisonLoadTimeInitial = analysisInput.MorisonLoadTimeInitial;
        reconstructionInput.SimaForcePath = GetFilePath(analysisInput.SimaForcePath);
        reconstructionInput.SimaWaveComponentsPath = GetFilePath(analysisInput.SimaWaveComponentsPath);
        reconstructionInput.SimaMotionsPath = GetFilePath(analysisInput.SimaMotionsPath);
        reconstructionInput.SimaWavePath = GetFilePath(analysisInput.SimaWavePath);
        reconstructionInput.SimaDriftMotionsPath = GetFilePath(analysisInput.SimaDriftMotionsPath);
        reconstructionInput.NodalUnitResponsesPath = GetFilePath(analysisInput.NodalUnitResponsesPath);
        reconstructionInput.DiffractionUnitResponsesPath = GetFilePath(analysisInput.DiffractionUnitResponsesPath);
        reconstructionInput.RadiationTxUnitResponsesPath = GetFilePath(analysisInput.RadiationTxUnitResponsesPath);
        reconstructionInput.RadiationTyUnitResponsesPath = GetFilePath(analysisInput.RadiationTyUnitResponsesPath);
        reconstructionInput.RadiationTzUnitResponsesPath = GetFilePath(analysisInput.RadiationTzUnitResponsesPath);
        reconstructionInput.RadiationRxUnitResponsesPath = GetFilePath(analysisInput.RadiationRxUnitResponsesPath);
        reconstructionInput.RadiationRyUnitResponsesPath = GetFilePath(analysisInput.RadiationRyUnitResponsesPath);
        reconstructionInput.RadiationRzUnitResponsesPath = GetFilePath(analysisInput.RadiationRzUnitResponsesPath);
        reconstructionInput.UnitResponseFolderPath = GetFilePath(analysisInput.UnitResponseFolderPath);
        reconstructionInput.StaticResponsePath = GetFilePath(analysisInput.StaticResponsePath);
        reconstructionInput.RecToolInput = analysisInput.ReconstructionInput;
    }

    private static void LogJnlParserException(JnlParserException jnlParserException)
    {
        // Writes one header naming the file, then one line per parser error with its line and
        // position.
        Network.Logger.LogError("ERROR: One or more errors were detected when parsing the JNL file " + jnlParserException.JnlFile + ":");

        foreach (var jnlParserError in jnlParserException.ParserErrors)
        {
            Network.Logger.LogError($@"Line {jnlParserError.Line} position {jnlParserError.Position}: {jnlParserError.Message}");
        }
    }

    private bool IsRelativePath(string filePath)
    {
        // Path.GetPathRoot returns an empty string only for relative paths, so "a/b.txt" counts as
        // relative while "/a" or "C:b" do not.
        return string.IsNullOrEmpty(Path.GetPathRoot(filePath));
    }

    private string GetInputRootDirectory()
    {
        // InputRootDirectory falls back to WorkingDirectory, which in turn falls back to the
        // current directory.
        return executionOptions?.InputRootDirectory ?? WorkingDirectory;
    }
}
