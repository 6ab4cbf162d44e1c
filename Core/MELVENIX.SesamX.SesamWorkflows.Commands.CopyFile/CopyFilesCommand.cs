using System.Collections.Generic;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.Commons.SesamCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.SesamX.SesamWorkflows.Commands.CopyFile;

/// <summary>
/// Persistable command to copy files
/// </summary>
public class CopyFilesCommand : ExecutableCommandBase, IExecutableCommand
{

    #region Properties

    /// <summary>
    /// Dictionary of source and destination of file copying pairs
    /// Key: fully specified path to the source
    /// Value: fully specified path to the destination
    /// </summary>
    public Dictionary<string, string> SourceDestinationDictionary { get; set; } = new();

    #endregion Properties

    #region Methods

    /// <inheritdoc />
    public override IExecutableTask GetExecutableTask()
    {
        // Each call returns a new task instance, so no state is shared between executions.
        return new CopyFilesTask();
    }

    /// <inheritdoc />
    public override object? GetTaskInput(object? parentInput = null)
    {
        // The dictionary is passed by reference, so changes made through the context also show up
        // on the command.
        return new CopyFilesContext
        {
            SourceDestinationDictionary = SourceDestinationDictionary
        };
    }

    /// <inheritdoc />
    public override object? GetTaskResult(object? executionContext = null)
    {
        // This command produces no result for later steps.
        return null;
    }
    #endregion Methods
}
