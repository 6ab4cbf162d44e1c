/*
 * Workflow command that passes the input and output file paths and the start and end times to
 * InputFilePlaceholderSubstitutorTask as an InputFilePlaceholderSubstitutorContext.
 */
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.One.Workflow.CommandModel.ParameterModel;
using MELVENIX.Sesam.Commons.SesamCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Uls.ExecutionModel
{
    public class InputFilePlaceholderSubstitutorCommand : ExecutableCommandBase, IExecutableCommand
    {
        public double EndTime { get; set; }

        public string? InputFile { get; set; }

        public string? OutputFile { get; set; }

        public double StartTime { get; set; }


        public override IExecutableTask GetExecutableTask()
        {
            return new InputFilePlaceholderSubstitutorTask();
        }

        /// <summary>
        /// Copies the current property values into a new context on each call; parentInput is not
        /// used.
        /// </summary>
        public override object GetTaskInput(object? parentInput = null)
        {
            return new InputFilePlaceholderSubstitutorContext { InputFile = InputFile, StartTime = StartTime, EndTime = EndTime, OutputFile = OutputFile };
        }

        /// <summary>
        /// Yields no result object for later steps.
        /// </summary>
        public override object? GetTaskResult(object? executionContext = null)
        {
            return null;
        }
    }
}
