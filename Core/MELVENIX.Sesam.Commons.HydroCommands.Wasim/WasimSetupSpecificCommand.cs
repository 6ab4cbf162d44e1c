using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Sesam.Commons.Hydro.ExecutionModel.Contexts;
using GALDALOR.Sesam.Commons.Hydro.ExecutionModel.Tasks;
using MELVENIX.Sesam.Commons.SesamCommands;
using MELVENIX.One.Workflow.CommandModel;
using MELVENIX.One.Workflow.CommandModel.ParameterModel;

namespace MELVENIX.Sesam.Commons.HydroCommands.Wasim
{
    /// <summary>
    /// Command for wasim_setup.
    /// </summary>
    public class WasimSetupSpecificCommand : SesamWorkerCommand<WasimSetupContext>
    {
        /// <summary>
        /// Context name.
        /// </summary>
        public WasimSetupContext Context { get; set; }

        /// <summary>
        /// Create an executable task based on the command.
        /// </summary>
        /// <returns></returns>
        public override IExecutableTask GetExecutableTask()
        {
            // This task carries no failure message and no completion callback.
            var executable = new WasimSetupTask();
            return executable;
        }

        /// <inheritdoc />
        public override object GetTaskInput(object parentInput = null)
        {
            // The context is returned as the task input and the parent input is ignored; this
            // class has no modifier, so the context must be set directly.
            return Context;
        }
    }
}
