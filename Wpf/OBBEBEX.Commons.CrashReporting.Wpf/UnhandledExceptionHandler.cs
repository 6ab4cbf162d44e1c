/*
 * Handles exceptions the WPF dispatcher did not catch. It logs the exception tree to the event log
 * and builds a text report with application, system and exception-chain sections. It writes the
 * report to the product's folder under My Documents and copies it to the clipboard. It then shows
 * UnhandledExceptionWindow and marks the exception handled. If the window returns true, the
 * application shuts down with exit code 1. Otherwise the application keeps running. Failures while
 * writing the file or copying to the clipboard are swallowed, so the dialog still appears.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using Application = System.Windows.Application;

namespace OBBEBEX.Commons.CrashReporting.Wpf
{
    /// <summary>
    ///     Provides methods to log any unhandled exceptions caught by the dispatcher.
    /// </summary>
    public static class UnhandledExceptionHandler
    {
        private const string SoftwareSupportInBox = "software.support@vendor.example";

        /// <summary>
        ///     Handles the <see cref="Dispatcher.UnhandledException" />.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Event data</param>
        public static void Handle(object sender,
            DispatcherUnhandledExceptionEventArgs e)
        {
            // The event log entry is written first and does not depend on the file report
            // succeeding.
            EventLogFacade.WriteException(e.Exception);
            var errorInfo = GetExceptionInfo(e.Exception);
            // The path is built before the write is attempted, so it comes back even when writing
            // failed. The window's report button checks that the file exists.
            var errorReportPath = WriteExceptionLog(e.Exception, errorInfo);

            // Clipboard access can throw, for example when another process holds the clipboard.
            // Ignoring that keeps the report window reachable.
            try
            {
                // ReSharper disable once EmptyGeneralCatchClause
                Clipboard.SetText(errorInfo);
            }
            catch
            {
            }

            var window = new UnhandledExceptionWindow
            {
                ErrorInfo = errorInfo,
                ErrorReportPath = errorReportPath
            };

            var result = window.ShowDialog();
            // Marking the exception handled stops the dispatcher from rethrowing it, whatever the
            // user chose.
            e.Handled = true;

            // Only the window's exit button sets true. Continue gives false, and closing the
            // window any other way gives null; both keep the application alive.
            if (result == true)
                Application.Current.Shutdown(1);
        }

        /// <summary>
        ///     Writes the exception report to the user doc folder.
        /// </summary>
        /// <param name="exception">The exception to write a report for.</param>
        /// <param name="trace">If true, writes a trace message about exception.</param>
        /// <returns>The error report path.</returns>
        public static string WriteExceptionLog(Exception exception, bool trace = true)
        {
            // The public overload builds the report text itself, then delegates to the private
            // writer.
            return WriteExceptionLog(exception, GetExceptionInfo(exception), trace);
        }

        private static string WriteExceptionLog(Exception exception, string info, bool trace = true)
        {
            var merged = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                GetApplicationName());

            // File names have one-second resolution. Two reports within the same second share a
            // name, and WriteAllText overwrites the earlier one.
            var errorReportPath = Path.Combine(merged,
                "Exception_" + DateTime.Now.ToString("yyyyMMdd_hhmmss") + ".txt");

            // Failures in creating the folder, writing the file or tracing are all ignored.
            try
            {
                CreateDirectory(merged);

                File.WriteAllText(errorReportPath, info);

                if (trace)
                {
                    Trace.WriteLine(string.Format("The dispatcher received an unhandled exception: {0}",
                        exception.Message));
                    Trace.WriteLine(string.Format("The error report has been written to: {0}", errorReportPath));
                }
            }
            catch
            {
                // ignored
            }

            return errorReportPath;
        }

        /// <summary>
        /// Rebuilds the full path one backslash-separated segment at a time and creates each
        /// missing level. For example, "C:\Users\Docs\App" is checked as "C:\", then "C:\Users\",
        /// then "C:\Users\Docs\", then "C:\Users\Docs\App\".
        /// </summary>
        private static void CreateDirectory(string path)
        {
            path = Path.GetFullPath(path);
            var folders = path.Split('\\');
            var combinedPath = string.Empty;

            foreach (var item in folders)
            {
                combinedPath = Path.Combine(combinedPath, item + @"\");

                if (!Directory.Exists(combinedPath))
                    Directory.CreateDirectory(combinedPath);
            }
        }

        private static string GetExceptionInfo(Exception exception)
        {
            var messageBuilder = new StringBuilder();
            // Falls back to the executing assembly when the process has no managed entry assembly.
            // The product name and build time come from extension methods on Assembly.
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            var productName = assembly.GetProductName();
            var versionString = assembly.GetName().Version.ToString();
            // Converted to UTC so the value matches the "(UTC)" label written below.
            var date = assembly.GetBuildDateTime().ToUniversalTime();
            var releaseDate = date.ToString("yyyy-MM-dd HH:mm");

            messageBuilder.AppendLine("Application information");
            messageBuilder.AppendLine(string.Format("  Product: {0}", productName));
            messageBuilder.AppendLine(string.Format("  Version: {0}", versionString));
            messageBuilder.AppendLine(string.Format("  Release date: {0} (UTC)", releaseDate));
            messageBuilder.AppendLine(string.Format("  Location: {0}", assembly.Location));

            messageBuilder.AppendLine();
            messageBuilder.AppendLine("System information");
            messageBuilder.AppendLine(string.Format("  OS version: {0}", Environment.OSVersion));
            messageBuilder.AppendLine(string.Format("  Processor count: {0}", Environment.ProcessorCount));
            messageBuilder.AppendLine(string.Format("  Working set: {0}", Environment.WorkingSet));
            messageBuilder.AppendLine(string.Format("  Is 64-bit process: {0}", Environment.Is64BitProcess));
            messageBuilder.AppendLine(string.Format("  Is 64-bit operating system: {0}",
                Environment.Is64BitOperatingSystem));
            messageBuilder.AppendLine(string.Format("  Has shutdown started: {0}", Environment.HasShutdownStarted));
            messageBuilder.AppendLine($"  CurrentDirectory: {Environment.CurrentDirectory}");

            messageBuilder.AppendLine();
            messageBuilder.AppendLine(string.Format("Exception information"));
            // Walks the InnerException chain from the outermost exception inward. Each level adds
            // its source, message and stack trace, and an exception that was never thrown has no
            // stack trace, leaving an empty line.
            while (exception != null)
            {
                messageBuilder.AppendLine(string.Format("Source: {0}", exception.Source));
                messageBuilder.AppendLine(string.Format("Message: {0}", exception.Message));
                messageBuilder.AppendLine("StackTrace:");
                messageBuilder.AppendLine(exception.StackTrace);
                messageBuilder.AppendLine();

                exception = exception.InnerException;
            }

            return messageBuilder.ToString();
        }

        private static string GetApplicationName()
        {
            // Unlike GetExceptionInfo, this falls back to the calling assembly rather than the
            // executing one.
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();

            return assembly.GetProductName();
        }
    }
}
