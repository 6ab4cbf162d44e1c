/*
 * Declares a manager that keeps a list of per-process records and exposes a static Default
 * accessor and a static StopProcessors entry point next to a private instance _Stop. Each record
 * pairs a display name, an operating-system process handle, an endpoint address, a processor count
 * and an assembly folder.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Allegro.TaskExecution;
using Allegro.TaskExecution.Executors;
using OBBEBEX.One.TaskExecution;
using OBBEBEX.One.TaskExecution.ExecutionModel;
namespace GALDALOR.BRIX.TaskExecution.Hosting.WAS
{
    public class TaskProcessorManager
    {
        /// <summary>
        /// Groups what is kept about one processor process. Each private field has a matching
        /// public property of the same type.
        /// </summary>
        internal class ProcessorInfo
        {
            private string _name;

            /// <summary>
            /// Handle to the operating-system process, typed by System.Diagnostics.Process.
            /// </summary>
            private Process _process;

            private string _endPointAddress;

            private int _numberOfProcessors;

            private string _assemblyFolder;

            public string Name
            {
                get
                {
                    return default(string);
                }
                set
                {
                }
            }

            public Process Process
            {
                get
                {
                    return default(Process);
                }
                set
                {
                }
            }

            public string EndPointAddress
            {
                get
                {
                    return default(string);
                }
                set
                {
                }
            }

            public int NumberOfProcessors
            {
                get
                {
                    return default(int);
                }
                set
                {
                }
            }

            public string AssemblyFolder
            {
                get
                {
                    return default(string);
                }
                set
                {
                }
            }
        }

        /// <summary>
        /// Holds one ProcessorInfo entry for each processor process that the manager keeps track
        /// of.
        /// </summary>
        private List<ProcessorInfo> _processors;

        /// <summary>
        /// Static slot of the same type as the Default accessor. It is shared by every caller in
        /// the application domain.
        /// </summary>
        private static TaskProcessorManager _taskProcessorManager;

        /// <summary>
        /// Returns the default instance of TaskProcessorManager.
        /// </summary>
        public static TaskProcessorManager Default
        {
            get
            {
                return default(TaskProcessorManager);
            }
        }

        static TaskProcessorManager()
        {
        }

        /// <summary>
        /// Static, so callers can reach it without an instance, while _Stop is the private
        /// instance-level counterpart.
        /// </summary>
        public static void StopProcessors()
        {
        }

        private void _Stop()
        {
        }
    }
}
