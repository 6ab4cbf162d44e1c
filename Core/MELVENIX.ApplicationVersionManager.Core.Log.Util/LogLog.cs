using System;

namespace MELVENIX.ApplicationVersionManager.Core.Log.Util
{
    /// <summary>
    /// A message of the logging code itself (for example a log file that cannot be written),
    /// raised to LogReceived subscribers and written to the trace.
    /// </summary>
    internal class LogLog
    {
        public LogLog(string message, Exception exception)
        {
            Message = message;
            Exception = exception;
        }

        public static event LogReceivedEventHandler LogReceived;

        public string Message { get; }

        public Exception Exception { get; }

        public static void Error(string message, Exception exception)
        {
            var logLog = new LogLog(message, exception);
            Trace.WriteLine("AppVersionManager: " + message + (exception != null ? " " + exception.Message : string.Empty));
            LogReceived?.Invoke(typeof(LogLog), new LogReceivedEventArgs(logLog));
        }
    }
}
