using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using OBBEBEX.Sesam.Commons.ExecutionModel;
using GALDALOR.Sesam.Commons.IO;

namespace GALDALOR.Sesam.Commons.ExecutionModel;

    [XmlType]
    [Serializable]
    public partial class SesamExecutableTask<TContext> : ExecutableTaskBase<TContext> where TContext : SesamExecutableContext
    {
        #region Constructor

        public SesamExecutableTask()
        {
          // These defaults mark the trace message and platform as unset until a caller assigns
          // real values, so a log showing them means nothing was configured.
          ExecutionStartedTraceMessage = "NOT FOUND!";
          Platform = "NOT FOUND IN ENV VAR!";
          TaskWindowStyle = ProcessWindowStyle.Normal;
          // No termination callback by default, so only the process's own exit ends the run.
          TerminateWhen = null;
          // Shell execution is on by default, which avoids a second window for applications that
          // open their own console.
          UseShellExecute = true;
          RedirectStandardStreamsToConsole = true;
          ShouldMoveOutputFiles = true;
          // Both file lists start empty rather than null, so callers can add entries straight away
          // without creating the lists first.
          outputFilesToInclude = new();
          outputFilesToExclude = new();
          // By default the working directory is added to the environment path for the launched
          // process.
          appendWorkingDirectoryToEnvPath = true;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// If the task execution should be aborted, this is the message that will be stored in the logs
        /// </summary>
        public string? AbortedMessage { get; set; }

        /// <summary>
        /// The name of the executable (Sesam) application
        /// </summary>
        public string? Application { get; set; }

        /// <summary>
        /// The name of the executable file to find within the given application
        /// </summary>
        public string? DefaultExecutableName { get; set; }

        /// <summary>
        /// The folder where the executable are located.
        /// </summary>
        public string? ExecutableFolder { get; set; }

        /// <summary>
        /// If the executable is not found this message will be stored in the logs
        /// </summary>
        public string? ExecutableNotFoundMessage { get; set; }

        /// <summary>
        /// A message that should be stored before the execution starts
        /// </summary>
        public string? ExecutingMessage { get; set; }

        /// <summary>
        /// A message that should be stored when the execution completes
        /// </summary>
        public string? ExecutionCompletedMessage { get; set; }

        /// <summary>
        /// A message that should be stored if the execution fails
        /// </summary>
        public string? ExecutionFailedMessage { get; set; }

        /// <summary>
        /// A message that should be stored in the trace logs when the execution starts
        /// </summary>
        public string? ExecutionStartedTraceMessage { get; set; }

        /// <summary>
        /// A message that should be stored right before executing the application
        /// </summary>
        public string? ExecutionStartingMessage { get; set; }

        /// <summary>
        /// The expected return code of the application
        /// </summary>
        public int ExpectedReturnCode { get; set; }

        /// <summary>
        /// Set to true if the application exit code should be ignored
        /// </summary>
        public bool IgnoreApplicationExitCode { get; set; }

        /// <summary>
        /// The platform to use when searching for the executable file
        /// </summary>
        public string? Platform { get; set; }

        /// <summary>
        /// The required version of the executable file
        /// </summary>
        public string? RequiredVersion { get; set; }

        /// <summary>
        /// Default is false, but can be set to true if no application find is needed
        /// </summary>
        public bool SkipApplicationFind { get; set; }

        /// <summary>
        /// Number of seconds between checking that the external process is still running
        /// </summary>
        public int UpdateInterval { get; set; }

        /// <summary>
        /// The ShellExecute is used to prevent showing two windows for Sesam applications that opens console windows
        /// </summary>
        public bool UseShellExecute { get; set; }

        /// <summary>
        /// If the working directory is not found this is the message that will be stored in the logs
        /// </summary>
        public string? WorkingDirectoryNotFoundMessage { get; set; }

        /// <summary>
        /// The <see cref="ProcessWindowStyle" /> to use when executing the task. The default is <see cref="ProcessWindowStyle.Normal" />
        /// </summary>
        public ProcessWindowStyle TaskWindowStyle
        {
            get
          {
            return taskWindowStyle;
          }

            set
            {
              taskWindowStyle = value;
            }
        }

        /// <summary>
        /// A callback delegate that can be set to control the termination of the Sesam application
        /// </summary>
        public Func<Process, TContext, bool>? TerminateWhen { get; set; }

        /// <summary>
        /// Set to true to redirect the process standard streams on the console
        /// </summary>
        public bool RedirectStandardStreamsToConsole { get; set; }

        /// <summary>
        /// Set to true if output files should be moved to working directory
        /// </summary>
        public bool ShouldMoveOutputFiles { get; set; }

        /// <summary>
        /// The paths of files that should be included for the moving of output files
        /// </summary>
        public List<string> OutputFilesToInclude
        {
            get
          {
                return outputFilesToInclude;
            }

            set
            {
            outputFilesToInclude = value;
            }
      }

        /// <summary>
        /// The paths of files that should be excluded from the moving of output files
        /// </summary>
        public List<string> OutputFilesToExclude
        {
            get
          {
            return outputFilesToExclude;
            }

            set
            {
                outputFilesToExclude = value;
            }
      }

        /// <summary>
        /// Sets if the path where the WorkingDirectoryShould be appended to the system path variable (default is true)
        /// </summary>
        public bool AppendWorkingDirectoryToEnvPath
        {
            get
          {
                return appendWorkingDirectoryToEnvPath;
            }

            set
            {
                appendWorkingDirectoryToEnvPath = value;
            }
      }
#endregion

#region Region Overrides
    /// <summary>
    /// Holds the run itself: locating the program, starting the process and watching it until exit.
    /// </summary>
    protected override void ExecuteTask(IScope scope, TContext context)
    {
        // A task prepares its context (arguments, folders) before anything is checked.
        PreExecute(scope, context);
        var workingDirectory = string.IsNullOrEmpty(context.WorkingDirectory) ? Directory.GetCurrentDirectory() : context.WorkingDirectory;
        if (!Directory.Exists(workingDirectory))
            Fail(scope, context, WorkingDirectoryNotFoundMessage ?? $"The working directory {workingDirectory} does not exist.");
        if (context.InputErrorsDetected)
            Fail(scope, context, context.InputErrorsInfo ?? $"Input errors were detected for {context.Name ?? Application}.");

        LogMessage(scope, ExecutingMessage);
        var executable = GetApplicationExecutablePath();
        if (executable == null || !File.Exists(executable))
            Fail(scope, context, ExecutableNotFoundMessage ?? $"Could not find {DefaultExecutableName} of {Application} ({executable ?? "not registered"}).");

        var startInfo = new ProcessStartInfo(executable!, context.Arguments ?? string.Empty)
        {
            WorkingDirectory = workingDirectory,
            UseShellExecute = UseShellExecute,
            WindowStyle = TaskWindowStyle,
            CreateNoWindow = TaskWindowStyle == ProcessWindowStyle.Hidden,
        };
        if (!UseShellExecute)
        {
            startInfo.RedirectStandardOutput = startInfo.RedirectStandardError = RedirectStandardStreamsToConsole;
            if (AppendWorkingDirectoryToEnvPath)
                startInfo.Environment["PATH"] = workingDirectory + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
        }

        LogMessage(scope, ExecutionStartingMessage);
        Trace.WriteLine($"{ExecutionStartedTraceMessage}: {executable} {startInfo.Arguments} in {workingDirectory}");
        using var process = Process.Start(startInfo)!;
        if (startInfo.RedirectStandardOutput)
        {
            process.OutputDataReceived += (_, e) => { if (e.Data != null) Console.WriteLine(e.Data); };
            process.ErrorDataReceived += (_, e) => { if (e.Data != null) Console.Error.WriteLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        try
        {
            // Until the program ends: abort and suspend requests, status, progress and the
            // termination callback are checked every update interval.
            while (!process.WaitForExit(Math.Max(UpdateInterval, 1) * 1000))
            {
                scope?.CheckIfSuspendOrAbort();
                UpdateStatus(scope, context, process);
                var progress = ReadProgress(context);
                if (scope != null && progress > 0)
                    scope.Progress = progress;
                if (TerminateWhen != null && TerminateWhen(process, context))
                {
                    context.TerminationMessage ??= AbortedMessage ?? $"{Application} was terminated.";
                    ProcessUtilities.KillRecursively(process);
                    process.WaitForExit();
                    break;
                }
            }
            process.WaitForExit();
        }
        catch (ExecutableTaskAbortException)
        {
            ProcessUtilities.KillRecursively(process);
            LogErrorMessage(scope, context.TerminationMessage = AbortedMessage ?? $"{Application} was aborted.");
            throw;
        }

        var exitCode = process.ExitCode;
        OnApplicationExit(scope, context, exitCode);
        if (!IgnoreApplicationExitCode && exitCode != ExpectedReturnCode)
            Fail(scope, context, $"{ExecutionFailedMessage ?? (Application + " failed.")} Exit code {exitCode}.");
        LogMessage(scope, ExecutionCompletedMessage);

        if (ShouldMoveOutputFiles)
            MoveFiles(workingDirectory, OutputFilesToInclude, OutputFilesToExclude);
        PostExecute(scope, context);
    }

    /// <summary>
    /// Records why the run stops and stops it.
    /// </summary>
    private static void Fail(IScope scope, TContext context, string message)
    {
        context.TerminationMessage = message;
        LogErrorMessage(scope, message);
        throw new TaskException(scope, message);
    }
#endregion

#region Protected

        protected string? GetApplicationExecutablePath()
        {
            var path = SkipApplicationFind
                ? Path.Combine(ExecutableFolder ?? string.Empty, DefaultExecutableName ?? string.Empty)
                : FindExecutable(Application!, RequiredVersion!, Platform!, DefaultExecutableName!);
            // Off Windows a program's start has no ".exe" suffix.
            if (path != null && !File.Exists(path) && !OperatingSystem.IsWindows() && path.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                path = path.Substring(0, path.Length - 4);
            return path;
        }

    /// <summary>
    /// The version defaults to an empty string, so callers may pass only the application id.
    /// </summary>
    protected string GetApplicationDeploymentDirectory(string appId, string versionId = "")
    {
      return ApplicationLocatorService.FindApplicationDeploymentDirectory(appId, versionId);
    }

        /// <summary>
        /// Virtual so that a derived task can replace how the executable is located for a given
        /// name, version and platform.
        /// </summary>
        protected virtual string? FindExecutable(
            string applicationName,
            string requiredVersion,
            string platform,
            string defaultExeName)
        {
            return ApplicationLocatorService.FindApplicationExecutable(applicationName, requiredVersion, platform, defaultExeName);
        }

    /// <summary>
    /// Called with the process exit code once the application ends; derived tasks override it to
    /// react to the result.
    /// </summary>
    protected virtual void OnApplicationExit(IScope scope, TContext context, int exitCode)
    {
    }

    /// <summary>
    /// Returns progress as a fraction; the base value of zero means no progress is reported.
    /// </summary>
    protected virtual double ReadProgress(TContext context)
    {
      return 0.0;
    }

    /// <summary>
    /// Runs on each status check of a running process, so derived tasks can report on the live
    /// process and context.
    /// </summary>
    protected virtual void UpdateStatus(IScope scope, TContext context, Process process)
    {
    }

    protected static void LogMessage(IScope scope, string message)
    {
      if (string.IsNullOrEmpty(message))
        return;
      Console.WriteLine(message);
      UpdateStatus(scope, message);
    }

    protected static void LogErrorMessage(IScope scope, string message)
    {
      Console.Error.WriteLine(message);
      scope?.PostEvent(TaskProgressEventType.Error, message);
    }

    protected static void UpdateStatus(IScope scope, string message)
    {
      if (scope == null)
        return;
      scope.Status = message;
      scope.Update();
    }
#endregion

#region Private methods

    ///<summary>
    ///Move specified files from the source to destination
    ///</summary>
    private static void MoveFiles(string? workingDir, IEnumerable<string> filesToInclude, IEnumerable<string> filesToExclude)
    {
      // The files the program left in subfolders of the working directory come up into it.
      foreach (var file in FileHelper.FindFiles(workingDir!, filesToInclude, filesToExclude))
        FileHelper.MoveFileWithUniqueName(file, workingDir!);
    }
    #endregion

    private ProcessWindowStyle taskWindowStyle;

    private List<string> outputFilesToInclude;

    private List<string> outputFilesToExclude;

    private bool appendWorkingDirectoryToEnvPath;
    }
