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
    /// Command for wasim_stru.
    /// </summary>
    public class WasimStruSpecificCommand : SesamWorkerCommand<WasimStruContext>
    {
        /// <summary>
        /// Context name.
        /// </summary>
        [DataMember]
        public WasimStruContext Context { get; set; }

        /// <summary>
        /// Message that is printed if the execution failed.
        /// </summary>
        [DataMember]
        public string ExecutionFailedMessage { get; set; }

        /// <summary>
        /// Completed handler that will be triggered after successful task execution. Takes the task context as parameter.
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        public Action<WasimStruContext> CompletedHandler { get; set; }

        /// <summary>
        /// Function to modify context based on parameter context.
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        public Func<IParameterContext, WasimStruContext> ContextModifier { get; set; }

        /// <summary>
        /// Create an executable task based on the command.
        /// </summary>
        /// <returns></returns>
        public override IExecutableTask GetExecutableTask()
        {
            var executable = new WasimStruTask
            {
                ExecutionFailedMessage = ExecutionFailedMessage,
            };

            // The handler is attached to each task this method creates, so each returned task
            // reports its own completion.
            executable.TaskStatusChanged += e =>
            {
                // Only the Completed event triggers the handler; other events are ignored.
                if (e.EventType == TaskProgressEventType.TaskCompleted)
                {
                    // A context that is not a WasimStruContext reaches the handler as null, and
                    // nothing runs when no handler is set.
                    CompletedHandler?.Invoke(e.Context as WasimStruContext);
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
            // Without a modifier the serialized or assigned context is used as is.
            if (ContextModifier != null)
            {
                Context = ContextModifier(parameterContext);
            }
        }
    }
}
