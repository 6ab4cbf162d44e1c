using System;
using System.IO;
using log4net;
using log4net.Config;

namespace MELVENIX.Sesam.Wind.Logger
{
   public static class LoggerFactory
   {
      public const string LogFileName = "SesamWindManager.log";
      public const string LogFileBackupName = "SesamWindManager.log.bak";

      //These are read as environment variables, case-insensitive
      //https://learn.microsoft.com/en-us/azure/batch/resource-files
      private const string AzureBatchTaskDirectoryEnvironmentVariableName = "AZ_BATCH_TASK_DIR"; //That's the AZ_BATCH_TASK_DIR for non-containerized workloads

      private static string logOutputDirectory; //this is to force public methods to call LogOutputDirectory property

      private static readonly string DefaultLogOutputDirectory;

      /// <summary>
      /// Order matters: the default directory is fixed first, the previous log is moved to the
      /// backup, the file is emptied, and only then does log4net start writing.
      /// </summary>
      static LoggerFactory()
      {
         // Captured once, so later calls to SetLogOutputDirectory never change where the default
         // log lives.
         DefaultLogOutputDirectory = LogOutputDirectory;

         var mainPath = Path.Combine(LogOutputDirectory, LogFileName);
         var backupPath = Path.Combine(LogOutputDirectory, LogFileBackupName);

         CreateBackup(mainPath, backupPath);
         CleanDefaultLogFile();

         InitializeLog4Net();
      }

      private static void InitializeLog4Net()
      {
         var log4netConfFullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LoggerConfiguration.xml");
         // Falls back to a path relative to the current working directory when the file is missing
         // beside the binaries.
         XmlConfigurator.ConfigureAndWatch(File.Exists(log4netConfFullPath) ? new FileInfo(log4netConfFullPath) : new FileInfo("LoggerConfiguration.xml"));
      }

      private static void CreateBackup(string logfilePath, string backupFilePath)
      {
         try
         {
            // File.Replace needs an existing destination; otherwise the log is simply moved. A
            // missing log file throws and is swallowed.
            if (File.Exists(backupFilePath))
            {
               File.Replace(logfilePath, backupFilePath, null);
            }
            else
            {
               var logfile = new FileInfo(logfilePath);
               logfile.MoveTo(backupFilePath);
            }
         }
         catch (Exception)
         {
            //noop, if for some reason this fails, don't break application. Simply transactions might be lost.
         }
      }

      private static void CleanDefaultLogFile()
      {
         try
         {
            var path = Path.Combine(LogOutputDirectory, LogFileName);
            if (File.Exists(path))
            {
               File.WriteAllText(path, string.Empty);
            }
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Seeds the workspace log with what was already written to the default log, so the session
      /// history carries over; an existing file is never overwritten.
      /// </summary>
      private static void CreateLogFileBasedOnDefaultLogfile(string filePath)
      {
         if (string.IsNullOrEmpty(DefaultLogOutputDirectory) || File.Exists(filePath))
         {
            return;
         }

         try
         {
            var defaultLogfilePath = Path.Combine(DefaultLogOutputDirectory, LogFileName);
            if (!File.Exists(defaultLogfilePath))
            {
               return;
            }

            File.Copy(defaultLogfilePath, filePath);
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Resolved lazily and cached; the batch task directory, when the variable is set, wins over
      /// the temp path.
      /// </summary>
      public static string LogOutputDirectory
      {
         get
         {
            if (!string.IsNullOrEmpty(logOutputDirectory))
            {
               return logOutputDirectory;
            }

            logOutputDirectory = Path.GetTempPath(); //defaults to os-specific temp directory e.g. TEMP env-variable. Path.GetTempPath() ensures it ends with separator
            try
            {
               //Explicitly check for possibility for better fail-recovery and easier debugging for unexpected exceptions introduced to Environment.GetEnvironmentVariable
               var azureBatchTaskDir = Environment.GetEnvironmentVariable(AzureBatchTaskDirectoryEnvironmentVariableName);
               if (!string.IsNullOrEmpty(azureBatchTaskDir))
               {
                  logOutputDirectory = azureBatchTaskDir;
               }
            }
            catch (Exception)
            {
               //noop, default to temp path
            }
            // Printed on every first resolution, including after the cache is reset, because the
            // logger may not be configured yet.
            Console.WriteLine($"Log Output Directory: {logOutputDirectory}: ");
            return logOutputDirectory;
         }
      }

      /// <summary>
      ///  Sets the output directory for the log file
      ///  If the workspaceDirectoryPath is not empty then it copies the log content of the LoggerFactory.DefaultLogOutputDirectory to the new log file
      ///  in the target directory. The old log file will be kept in LoggerFactory.DefaultLogOutputDirectory
      /// </summary>
      /// <param name="workspaceDirectoryPath">The target directory containing the log file</param>
      public static void SetLogOutputDirectory(string workspaceDirectoryPath)
      {
         // Comparison is an exact string match, so the same folder written differently is treated
         // as a new directory.
         if (string.IsNullOrEmpty(workspaceDirectoryPath) || !Directory.Exists(workspaceDirectoryPath) || workspaceDirectoryPath == logOutputDirectory)
         {
            return;
         }

         var newLogFilePath = Path.Combine(workspaceDirectoryPath, LogFileName);
         // An existing workspace log is backed up first, so the copy of the default log below can
         // then be created in its place.
         if (File.Exists(newLogFilePath))
         {
            var newbackupFilePath = Path.Combine(workspaceDirectoryPath, LogFileBackupName);
            CreateBackup(newLogFilePath, newbackupFilePath);
         }

         CreateLogFileBasedOnDefaultLogfile(newLogFilePath);

         logOutputDirectory = workspaceDirectoryPath;

         // Reconfiguring makes log4net re-read file paths, which pick up the new directory through
         // SpecialFolderPatternConverter.
         InitializeLog4Net();
      }

      public static string LogOutputPath => Path.Combine(LogOutputDirectory, LogFileName);
      public static bool LogFileExists => File.Exists(LogOutputPath);
      public static ISWiMLog CreateLogger(string loggerName)
      {
         return new SWiMLogger(loggerName);
      }

      public static ISWiMLog CreateLogger(Type loggerType)
      {
         return CreateLogger(loggerType.ToString());
      }
   }
}
