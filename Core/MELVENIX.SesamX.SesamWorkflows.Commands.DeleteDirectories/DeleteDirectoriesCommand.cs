using System.Collections.Generic;
using MELVENIX.Sesam.Commons.SesamCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.SesamX.SesamWorkflows.Commands.DeleteDirectories;

/// <summary>
/// Command to delete multiple directories in a single execution.
/// </summary>
public class DeleteDirectoriesCommand : ExecutableCommandBase, MELVENIX.One.Workflow.CommandModel.ExecutableCommands.IExecutableCommand
{
    /// <summary>
    /// Gets or sets the list of directory paths to delete.
    /// </summary>
    public List<string> DirectoryPaths { get; set; } = new List<string>();

    /// <summary>
    /// Returns the task that will perform the directory deletion.
    /// </summary>
    public override IExecutableTask GetExecutableTask()
    {
        return new DeleteDirectoriesTask();
    }

    /// <summary>
    /// Prepares the context for directory deletion.
    /// </summary>
    public override object GetTaskInput(object parentInput = null)
    {
        // The context shares the same list instance as the command, so it is not a copy.
        return new DeleteDirectoriesContext
        {
            DirectoryPaths = this.DirectoryPaths
        };
    }

    public override object GetTaskResult(object executionContext = null)
    {
        return null;
    }
}

/// <summary>
/// Context holding data for DeleteDirectoriesTask execution.
/// </summary>
public class DeleteDirectoriesContext
{
    /// <summary>
    /// Gets or sets the list of directory paths to delete.
    /// </summary>
    public List<string> DirectoryPaths { get; set; } = new List<string>();
}
