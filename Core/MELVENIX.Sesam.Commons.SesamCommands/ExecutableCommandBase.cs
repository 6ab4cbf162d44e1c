/*
 * Defines the serializable launch settings that derived commands copy into their tasks, and
 * resolves the working directory.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;

namespace MELVENIX.Sesam.Commons.SesamCommands;

public abstract class ExecutableCommandBase : WorkerCommand
{
    [DataMember]
    public string Arguments { get; set; } = string.Empty;
    [DataMember]
    public string ExecutableFolder { get; set; } = string.Empty;
    [DataMember]
    public List<string> OutputFilesToInclude { get; set; } = new()
    {
        "**/**"
    };

    [DataMember]
    public List<string> OutputFilesToExclude { get; set; } = [];

    [DataMember]
    public bool IgnoreApplicationExitCode { get; set; } = true;

    [DataMember]
    public bool ShouldMoveOutputFiles { get; set; }

    public string GetWorkingDirectory()
    {
        // Falls back to the process's current directory when WorkingDirectory is null or empty.
        return !string.IsNullOrEmpty(WorkingDirectory)
            ? WorkingDirectory
            : Directory.GetCurrentDirectory();
    }
}
