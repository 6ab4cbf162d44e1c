using System.Collections.Generic;
using MELVENIX.Sesam.Commons.SesamCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using System.Runtime.Serialization;

namespace MELVENIX.SesamX.SesamWorkflows.Commands.CreateDirectories;

/// <summary>
/// Command to create multiple directories in a single execution.
/// Uses DataMember attributes for serialization.
/// </summary>
public class CreateDirectoriesCommand : ExecutableCommandBase, MELVENIX.One.Workflow.CommandModel.ExecutableCommands.IExecutableCommand
{
    /// <summary>
    /// Gets or sets the list of directory paths to create.
    /// </summary>
    [DataMember]
    public List<string> DirectoryPaths { get; set; } = new List<string>();

    /// <summary>
    /// Gets or sets whether to create parent directories if they don't exist.
    /// </summary>
    [DataMember]
    public bool CreateParentDirectories { get; set; } = true;

    /// <summary>
    /// When true, existing directories are meant to be removed before they are created again.
    /// </summary>
    [DataMember]
    public bool RemoveExisting { get; set; }

    /// <summary>
    /// Adds a directory path to the list of directories to create.
    /// </summary>
    public CreateDirectoriesCommand AddDirectory(string directoryPath)
    {
        // Null and whitespace-only paths are dropped without notice; duplicate paths are kept.
        if (!string.IsNullOrWhiteSpace(directoryPath))
        {
            DirectoryPaths.Add(directoryPath);
        }
        return this;
    }

    /// <summary>
    /// Adds multiple directory paths to the list of directories to create.
    /// </summary>
    public CreateDirectoriesCommand AddDirectories(IEnumerable<string> directoryPaths)
    {
        // A null sequence is a no-op; the fluent return allows chaining.
        if (directoryPaths != null)
        {
            foreach (var path in directoryPaths)
            {
                AddDirectory(path);
            }
        }
        return this;
    }


    /// <summary>
    /// Returns the task that will perform the directory creation.
    /// </summary>
    public override IExecutableTask GetExecutableTask()
    {
        return new CreateDirectoriesTask();
    }

    /// <summary>
    /// Prepares the context for directory creation.
    /// </summary>
    public override object GetTaskInput(object parentInput = null)
    {
        // The context gets the same list instance as the command, so paths added later are still
        // visible to it.
        return new CreateDirectoriesContext
        {
            DirectoryPaths = this.DirectoryPaths,
            CreateParentDirectories = this.CreateParentDirectories,
            RemoveExisting = this.RemoveExisting
        };
    }

    public override object GetTaskResult(object executionContext = null)
    {
        return null;
    }
}

/// <summary>
/// Context holding data for CreateDirectoriesTask execution.
/// </summary>
public class CreateDirectoriesContext
{
    /// <summary>
    /// Gets or sets whether to remove existing directories before creating new ones.
    /// </summary>
    public bool RemoveExisting { get; set; }

    /// <summary>
    /// Gets or sets the list of directory paths to create.
    /// </summary>
    public List<string> DirectoryPaths { get; set; } = new List<string>();

    /// <summary>
    /// Gets or sets whether to create parent directories if they don't exist.
    /// </summary>
    public bool CreateParentDirectories { get; set; } = true;
}
