using System;
using System.Diagnostics;
using System.Reflection;
using System.Security;
using System.Text;

namespace OBBEBEX.Commons.CrashReporting.Wpf
{
    /// <summary>
    ///     Provides a facade to the Windows event log. All write operations goes through this class.
    /// </summary>
    public static class EventLogFacade
    {
        /// <summary>
        /// Messages longer than this are cut to this many characters before writing, so the event
        /// log does not refuse the entry for its length.
        /// </summary>
        private const int MaxMessageLength = 32766;

        /// <summary>
        ///     Writes a message to the event log with event type set to <see cref="EventLogEntryType.Error" />.
        /// </summary>
        /// <param name="message">The message to log.</param>
        public static void WriteError(string message)
        {
            Write(message, EventLogEntryType.Error);
        }

        /// <summary>
        ///     Writes an exception tree to the event log with event type set to <see cref="EventLogEntryType.Error" />.
        /// </summary>
        /// <param name="exception">The exception to log.</param>
        public static void WriteException(Exception exception)
        {
            var messageBuilder = new StringBuilder();

            // Requires a non-null exception. Only the outermost type is named in the header.
            messageBuilder.AppendLine(string.Format("An exception of type {0} occured.", exception.GetType()));
            messageBuilder.AppendLine();

            // Walks the InnerException chain from the outermost to the innermost, writing one
            // block per level.
            while (exception != null)
            {
                messageBuilder.AppendLine("Source: " + exception.Source);
                messageBuilder.AppendLine("Message: " + exception.Message);
                messageBuilder.AppendLine("StackTrace:");
                messageBuilder.AppendLine(exception.StackTrace);
                messageBuilder.AppendLine();

                exception = exception.InnerException;
            }

            WriteError(messageBuilder.ToString());
        }

        /// <summary>
        ///     Writes a message to the event log with event type set to <see cref="EventLogEntryType.Information" />.
        /// </summary>
        /// <param name="message">The message to log.</param>
        public static void WriteInformation(string message)
        {
            Write(message, EventLogEntryType.Information);
        }

        private static void Write(string message, EventLogEntryType type)
        {
            try
            {
                // GetEntryAssembly is null when the process was started from unmanaged code; then
                // nothing is written.
                var entryAssembly = Assembly.GetEntryAssembly();
                if (entryAssembly == null) return;
                var sourceName = entryAssembly.GetName().Name;

                if (message.Length > MaxMessageLength) message = message.Substring(0, MaxMessageLength);

                // The source is the entry assembly's name. Any failure, such as a source that does
                // not exist and cannot be created, is swallowed so logging never throws into the
                // caller.
                EventLog.WriteEntry(sourceName, message, type);
            }
            catch
            {
                // Ignore
            }
        }
    }
}
