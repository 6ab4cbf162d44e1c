/*
 * Writes each logging event to a file, creating the file's folder first. An empty or null file
 * name turns logging off, and a failed write is passed to LogLog.Error rather than thrown, so
 * logging never stops the caller.
 */
using System;
using System.IO;
using MELVENIX.ApplicationVersionManager.Core.Log.Util;

namespace MELVENIX.ApplicationVersionManager.Core.Log
{
    /// <summary>
    /// Appends each event as one line to the log file that LogImpl names.
    /// </summary>
    class Logger : ILogger
    {
        /// <summary>
        /// Static, so every Logger instance in the process takes the same lock and lines from
        /// concurrent callers never interleave.
        /// </summary>
        private static readonly object FileLock = new object();
        private readonly string fileName;

        public Logger(string fileName)
        {
            this.fileName = fileName;
        }

        public void Log(Type callerStackBoundaryDeclaringType, Level level, object message, Exception exception)
        {
            Log(new LoggingEvent(callerStackBoundaryDeclaringType, level, message, exception));
        }

        public void Log(LoggingEvent logEvent)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            try
            {
                lock (FileLock)
                {
                    var folder = Path.GetDirectoryName(fileName);
                    if (!string.IsNullOrEmpty(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }

                    // The line is the event's string form, so its ToString sets the format.
                    File.AppendAllText(fileName, logEvent + Environment.NewLine);
                }
            }
            catch (Exception e)
            {
                LogLog.Error("Failed to write to " + fileName, e);
            }
        }
    }

    static class SystemInfo
    {
        public static string ApplicationFriendlyName => AppDomain.CurrentDomain.FriendlyName;
    }
}
