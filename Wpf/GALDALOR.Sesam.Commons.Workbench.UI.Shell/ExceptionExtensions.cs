/*
 * Handles a fatal startup exception: it traces the error, writes a crash log, opens Explorer with
 * the log file selected and shuts the WPF application down with exit code -1.
 */
namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell
{
    using System;
    using OBBEBEX.Commons.CrashReporting.Wpf;
    using OBBEBEX.Sigma.ApplicationCore;
    using GALDALOR.Sesam.Commons.ApplicationCore;

    public static class ExceptionExtensions
    {
        public static void HandleException(this IExceptionService exceptionService, Exception exception,
            ILocalizable localizable)
        {
            localizable.TraceLine("Exception during startup:");
            exceptionService.Trace(exception);
            // The log is written before Explorer is launched, so the file exists when it is
            // selected.
            var logfilePathName = UnhandledExceptionHandler.WriteExceptionLog(exception, false);

            try
            {
                var windowPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows);

                // A failure to find or start Explorer is ignored so that the shutdown below still
                // runs.
                if (!String.IsNullOrEmpty(windowPath))
                    System.Diagnostics.Process.Start(System.IO.Path.Combine(windowPath, "explorer.exe"),
                                                     "/select," + logfilePathName);
            }
            catch
            {
                // Ignore
            }

            // Skipped when no WPF application exists.
            System.Windows.Application.Current?.Shutdown(-1);
        }

    }
}
