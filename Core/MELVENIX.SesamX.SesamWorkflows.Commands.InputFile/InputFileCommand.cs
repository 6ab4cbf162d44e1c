using System.Runtime.Serialization;
using MELVENIX.Sesam.Commons.SesamCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.SesamX.SesamWorkflows.Commands.InputFile;

/// <summary>
/// Command to generate a JSON input file for Sesam analysis.
/// Uses DataMember attributes for serialization.
/// </summary>
public class InputFileCommand : ExecutableCommandBase, MELVENIX.One.Workflow.CommandModel.ExecutableCommands.IExecutableCommand
{
    /// <summary>
    /// The Sesam analysis specification to serialize.
    /// </summary>
    [DataMember]
    public virtual object Specification { get; set; }

    /// <summary>
    /// Returns the task that will generate the input file.
    /// </summary>
    public override IExecutableTask GetExecutableTask()
    {
        return new InputFileTask();
    }

    /// <summary>
    /// Prepares the context for file generation.
    /// </summary>
    public override object GetTaskInput(object parentInput = null)
    {
        // Copies the current property values; later changes to the command do not reach a context
        // that has already been built.
        return new InputFileContext
        {
            Specification = this.Specification,
            WorkingDirectory = this.WorkingDirectory,
            InputFileName = this.InputFileName
        };
    }

    /// <summary>
    /// This command yields no result; the output is the file written by the task.
    /// </summary>
    public override object GetTaskResult(object executionContext = null)
    {
        return null;
    }


    /// <summary>
    /// Gets or sets the input file to be generated (relative to working directory).
    /// </summary>
    [DataMember]
    public string InputFileName { get; set; } = "SesamCore_input.json";
}

/// <summary>
/// Context holding data for InputFileTask execution.
/// </summary>
public class InputFileContext
{
    /// <summary>
    /// Gets or sets the analysis specification data to serialize.
    /// </summary>
    public object Specification { get; set; }

    /// <summary>
    /// Gets or sets the working directory.
    /// </summary>
    public string WorkingDirectory { get; set; }

    /// <summary>
    /// Gets or sets the input file name.
    /// </summary>
    public string InputFileName { get; set; }
}
