using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Versioning;
using System.Text;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    /// <summary>
    /// Wrapper to simplify writing to the event log
    /// </summary>
    [SupportedOSPlatform("windows")]
    public static class EventLogFacade
    {
        /// <summary>
        /// Write an error entry to the event log.
        /// </summary>
        /// <param name="message">A string containing the message to be writtent to the log.</param>
        public static void WriteError(string message)
        {
            Write(message, EventLogEntryType.Error);
        }

        /// <summary>
        /// Format an exception for the log and write an error entry to the event log
        /// </summary>
        /// <param name="exception">The exception to be reported.</param>
        public static void WriteException(Exception exception)
        {
            var builder = new StringBuilder();
            // The header names the outermost type. The loop then walks the InnerException chain
            // outermost first; an AggregateException contributes only its first inner exception.
            builder.AppendLine($"An exception of type {exception.GetType()} occured.");
            builder.AppendLine();
            while (exception != null)
            {
                builder.AppendLine(@"Source: " + exception.Source);
                builder.AppendLine(@"Message: " + exception.Message);
                builder.AppendLine(@"StackTrace:");
                // StackTrace is null for an exception that was never thrown, and AppendLine(null)
                // writes just a line break.
                builder.AppendLine(exception.StackTrace);
                builder.AppendLine();
                exception = exception.InnerException;
            }
            WriteError(builder.ToString());
        }

        /// <summary>
        /// Write an information entry to the event log.
        /// </summary>
        /// <param name="message">A string containing the message to be writtent to the log.</param>
        public static void WriteInformation(string message)
        {
            Write(message, EventLogEntryType.Information);
        }

        private static void Write(string message, EventLogEntryType type)
        {
            try
            {
                // Write is only called from this class, so the fallback is this library's own
                // assembly.
                var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();

                // Avoid Null Pointer Exception
                if (assembly == null)
                {
                    return;
                }

                // The source name is the assembly's simple name and the log is named after it, so
                // "App" writes as source "App" to "App log".
                var sesamAssemblyName = assembly.GetName().Name;
                var logName = sesamAssemblyName + " log";

                //Try to create Event Source if not exists.
                //The event source has to be registered with Windows via registry configuration. This registration will
                //only be performed on correctly install All Users (i.e. not for Current User) with administrator rights.
                //Therefore the code below will probably fail, silently (see catch-clause).
                if (!EventLog.SourceExists(sesamAssemblyName))
                {
                    // Both SourceExists and CreateEventSource can throw without administrator
                    // rights. The empty catch below swallows that, and the entry is then silently
                    // not written.
                    EventLog.CreateEventSource(sesamAssemblyName, logName);
                }
                // Writes through the source, so the entry goes to whichever log the source is
                // registered to.
                EventLog.WriteEntry(sesamAssemblyName, message, type);
            }
            catch
            {
            }
        }
    }
}
