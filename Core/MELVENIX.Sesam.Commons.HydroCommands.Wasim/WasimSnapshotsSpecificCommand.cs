using System;
using System.Runtime.Serialization;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Sesam.Commons.Hydro.ExecutionModel.Contexts;
using GALDALOR.Sesam.Commons.Hydro.ExecutionModel.Tasks;
using MELVENIX.Sesam.Commons.SesamCommands;
using MELVENIX.One.Workflow.CommandModel;
using MELVENIX.One.Workflow.CommandModel.ParameterModel;
using Newtonsoft.Json;

namespace MELVENIX.Sesam.Commons.HydroCommands.Wasim
{
    /// <summary>
    /// Command for wasim_snapshots.
    /// </summary>
    public class WasimSnapshotsSpecificCommand : SesamWorkerCommand<WasimSnapshotContext>
    {
        /// <summary>
        /// Context name.
        /// </summary>
        [DataMember]
        public WasimSnapshotContext Context { get; set; }

        /// <summary>
        /// Message that is printed if the execution failed.
        /// </summary>
        [DataMember]
        public string ExecutionFailedMessage { get; set; }

        /// <summary>
        /// Function to modify context based on parameter context.
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        public Func<IParameterContext, WasimSnapshotContext> ContextModifier { get; set; }

        /// <summary>
        /// Completed handler that will be triggered after successful task execution. Takes the task context as parameter.
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        public Action<WasimSnapshotContext> CompletedHandler { get; set; }

        /// <summary>
        /// Create an executable task based on the command.
        /// </summary>
        /// <returns></returns>
        public override IExecutableTask GetExecutableTask()
        {
            var executable = new WasimSnapshotTask
            {
                ExecutionFailedMessage = ExecutionFailedMessage,
            };

            // The handler is attached to each task this method creates, so each returned task
            // reports its own completion.
            executable.TaskStatusChanged += e =>
            {
                // Only the Completed event reaches the handler; other status changes, including
                // failure, are ignored here.
                if (e.EventType == TaskProgressEventType.TaskCompleted)
                {
                    // The handler receives null if the event context is not a
                    // WasimSnapshotContext, and nothing runs when no handler is set.
                    CompletedHandler?.Invoke(e.Context as WasimSnapshotContext);
                }
            };
            return executable;
        }

        /// <inheritdoc />
        public override object GetTaskInput(object parentInput = null)
        {
            // The parent input is ignored and the command's own context is returned.
            return Context;
        }
        /// <inheritdoc />
        public override void AssignParameterValues(IParameterContext parameterContext)
        {
            // Without a modifier the context stays as assigned or deserialized.
            if (ContextModifier != null)
            {
                Context = ContextModifier(parameterContext);
            }
        }
    }
}
