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
    /// Command for wasim_fourier to create Fourier series.
    /// </summary>
    public class WasimFourierSpecificCommand : SesamWorkerCommand<WasimFourierContext>
    {
        /// <summary>
        /// Context name.
        /// </summary>
        public WasimFourierContext Context { get; set; }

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
        public Func<IParameterContext, WasimFourierContext> ContextModifier { get; set; }

        /// <summary>
        /// Create an executable task based on the command.
        /// </summary>
        /// <returns></returns>
        public override IExecutableTask GetExecutableTask()
        {
            // Only the failure message is passed on; this command attaches no completion callback,
            // unlike the snapshot, solve and stru variants.
            var executable = new WasimFourierTask
            {
                ExecutionFailedMessage = ExecutionFailedMessage,
            };
            return executable;
        }

        /// <inheritdoc />
        public override object GetTaskInput(object parentInput = null)
        {
            // The task receives the context object as its input; the parent input is ignored.
            return Context;
        }

        /// <inheritdoc />
        public override void AssignParameterValues(IParameterContext parameterContext)
        {
            // Without a modifier the existing context is kept unchanged, even if it is null.
            if (ContextModifier != null)
            {
                Context = ContextModifier(parameterContext);
            }
        }
    }
}
