using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;
using System.Runtime.Serialization;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;

namespace MELVENIX.Sesam.Commons.SesamCommands.Python;

/// <summary>
/// Command used to execute Python scripts.
/// </summary>
[DataContract]
public class PythonCommand : WorkerCommand
{
    /// <summary>
    /// Kept so GetTaskResult can read the termination message from the same context the task ran
    /// with.
    /// </summary>
    SesamExecutableContext context;

    /// <summary>
    /// Python script file to execute.
    /// </summary>
    [DataMember]
    public string ScriptFile { get; set; }
  

    /// <inheritdoc />
    public override IExecutableTask GetExecutableTask()
    {
        // No executable folder is given, so the interpreter is found through application lookup.
        return new SesamExecutableTask<SesamExecutableContext>
        {
            Application = "python",
            DefaultExecutableName = "python.exe",
        };
    }

    /// <inheritdoc />
    public override object GetTaskInput(object data = null)
    {
        // The script path is the whole argument string, and no working directory is set on this
        // context.
        context = new SesamExecutableContext
        {
            // Pass python script file as argument
            Arguments = ScriptFile,
        };
        
        return context;
    }

    /// <inheritdoc />
    public override object GetTaskResult(object data = null)
    {
        // Null when GetTaskInput has not run yet.
        return context?.TerminationMessage;
    }
}
