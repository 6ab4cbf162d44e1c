using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Defines the interface required to do common script execution functions.
/// </summary>
public interface IWorkspaceScriptExecutor
{
    /// <summary>
    /// Reads and executes the given "command" or script file.
    /// </summary>
    /// <param name="workspaceService">The workspace service instance to be used when executing the commands in the given file.</param>
    /// <param name="filePath">Path to the "command" or script file.</param>
    /// <param name="undoTransaction">Whether the execution is wrapped in an undo transaction.</param>
    void ExecuteScriptFromFile(IWorkspaceService workspaceService, string filePath, bool undoTransaction = true);

    /// <summary>
    /// Executes the specified workspace command(s) or statement(s) from within the workspace.
    /// Normally, this function is invoked from a user interface context, to perform operations on the workspace currently open.
    /// </summary>
    /// <param name="commands">One or more commands to be run.</param>
    /// <param name="options">Script execution options.</param>
    /// <returns>Returns the return value (if any) of the last command executed by this function.</returns>
    object RunScript(string commands, ScriptExecutionOptions options);

    /// <summary>
    /// Logs scripting references that are used during deserialization of a concept
    /// </summary>
    void LogScriptReference(string statement);
}
