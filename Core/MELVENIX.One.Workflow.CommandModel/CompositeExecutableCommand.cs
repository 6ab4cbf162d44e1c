// A command that runs the tasks of several commands as one; used by CompositeActivity, the SesamX
// workflows' precompute and the unit-response generator's load command builders.
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.One.Workflow.CommandModel.ExecutableCommands
{
    /// <summary>
    /// Runs the tasks of several commands as one composite task, one after the other or in parallel.
    /// With <see cref="FetchInput"/> each child runs on the input its own command builds; otherwise
    /// every child runs on the parent's input.
    /// </summary>
    public class CompositeExecutableCommand : WorkerCommand
    {
        public CompositeExecutableCommand(params IExecutableCommand[] commands)
        {
            ExecutableCommands = commands.ToList();
        }

        public IList<IExecutableCommand> ExecutableCommands { get; set; }

        public bool RunSequentially { get; set; }

        /// <summary>Whether the other children still run after one fails (150's builders).</summary>
        public bool ContinueOnError { get; set; }

        public bool FetchInput { get; set; }

        public int MaxDegreeOfParallelism { get; set; } = 1;

        public override IExecutableTask GetExecutableTask()
        {
            var tasks = ExecutableCommands.Select((command, i) => FetchInput
                ? new DataAdapterTask
                {
                    SubTask = command.GetExecutableTask(),
                    InputConverter = input => ((ChildInputs)input).Inputs[i],
                    OutputConverter = (_, _) => { },
                }
                : command.GetExecutableTask());
            return new CompositeExecutableTask(tasks.ToArray()) { RunSequentially = RunSequentially, ContinueOnError = ContinueOnError, MaxDegreeOfParallelism = MaxDegreeOfParallelism };
        }

        public override object GetTaskInput(object parentInput = null) =>
            FetchInput ? new ChildInputs(ExecutableCommands.Select(c => c.GetTaskInput(parentInput)).ToArray()) : parentInput;

        public override Task Validate() => Task.WhenAll(ExecutableCommands.Select(c => c.Validate()));

        /// <summary>The children's own inputs (not enumerable, so the composite task runs each child once).</summary>
        private sealed record ChildInputs(object[] Inputs);
    }
}
