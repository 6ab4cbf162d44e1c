// The base of the commands; its subclasses are ExecutableConceptCommand, ExecutableCommandBase and the
// SesamX workflow, results accumulation, Sesam and Hydro commands.
using MELVENIX.One.Workflow.CommandModel.ParameterModel;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.One.Workflow.CommandModel.ExecutableCommands
{
    /// <summary>
    /// The base of the commands: a command names the task that does the work and builds its input;
    /// by default the input is the parent's input, there is no result, no parameter and nothing to
    /// validate.
    /// </summary>
    public abstract class WorkerCommand : IExecutableCommand, IParameterizedObject
    {
        public virtual string CommandId => GetType().Name;

        /// <summary>The folder the command's work runs in (045 and 014 commands).</summary>
        public string WorkingDirectory { get; set; }

        public abstract IExecutableTask GetExecutableTask();

        public virtual object GetTaskInput(object parentInput = null) => parentInput;

        public virtual object GetTaskResult(object executionContext = null) => null;

        public virtual Task Validate() => Task.CompletedTask;

        public virtual IEnumerable<ParameterDefinition> GetParameters() => Enumerable.Empty<ParameterDefinition>();

        public virtual void AssignParameterValues(IParameterContext parameterContext)
        {
        }
    }
}
