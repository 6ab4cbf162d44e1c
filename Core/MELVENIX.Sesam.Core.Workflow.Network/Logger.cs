/*
 * Serializes all writes to System.Diagnostics.Trace behind one private lock, so another thread
 * cannot split a timestamp from its line. The static constructor turns off Trace's global lock and
 * turns on AutoFlush. LogInfo writes only when LogVerbose is true. WriteLine timestamps use the
 * long-time pattern and LogError the sortable date-time pattern, while Flush forwards to Trace.
 */
namespace MELVENIX.Sesam.Core.Workflow.Network
{
    using System;
    using System.Diagnostics;

    public static class Logger
    {
        private static readonly object SyncObject;

        static Logger()
        {
            SyncObject = new object();
            Trace.UseGlobalLock = false;
            Trace.AutoFlush = true;
        }

        public static bool LogVerbose { get; set; } = false;

        public static void Write(string message)
        {
            lock (SyncObject)
            {
                Trace.Write(message);
            }
        }


        public static void WriteLine(string message = null, bool writeTimeStamp = false)
        {
            lock (SyncObject)
            {
                if (writeTimeStamp)
                {
                    Trace.Write($"{DateTime.Now:T}\t");
                }

                // A null message is written as an empty line.
                Trace.WriteLine(message ?? string.Empty);
            }
        }

        public static void LogInfo(string message = null, bool writeTimeStamp = false)
        {
            if (!LogVerbose)
            {
                return;
            }

            WriteLine(message, writeTimeStamp);
        }


        public static void LogError(string message, bool writeTimeStamp = false)
        {
            lock (SyncObject)
            {
                if (writeTimeStamp)
                {
                    Trace.Write($"{DateTime.Now:s}\t");
                }

                Trace.TraceError(message);
            }
        }

        public static void Flush()
        {
            Trace.Flush();
        }
    }
}
