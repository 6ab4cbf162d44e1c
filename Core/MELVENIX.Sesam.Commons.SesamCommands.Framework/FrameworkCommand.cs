using System.IO;
using System.Runtime.Serialization;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;


namespace MELVENIX.Sesam.Commons.SesamCommands.Framework;

/// <summary>
/// Command used to execute Framework.
/// </summary>
public class FrameworkCommand : ExecutableCommandBase
{
    /// <summary>
    /// Gets or sets a file content that is to be stored to the input file
    /// </summary>
    /// <value>
    /// The content of the input file.
    /// </value>
    [DataMember]
    public string InputFileContent { get; set; }
    
    /// <summary>
    /// Gets or sets the name of the input file.
    /// </summary>
    /// <value>
    /// The name of the input file.
    /// </value>
    [DataMember]
    public string InputFileName { get; set; }

    /// <inheritdoc />
    public override IExecutableTask GetExecutableTask()
    {
        // The exit code handling follows the base property, and only the
        // exclude filter is forwarded, leaving the task's include default.
        return new SesamExecutableTask<SesamExecutableContext>
        {
            Application = "Framework",
            DefaultExecutableName = "framework.exe",
            IgnoreApplicationExitCode = IgnoreApplicationExitCode,
            ShouldMoveOutputFiles = ShouldMoveOutputFiles,
            OutputFilesToExclude = OutputFilesToExclude
        };
    }

    /// <summary>
    /// Generates the input file from string content.
    /// </summary>
    /// <param name="directory">The directory.</param>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="content">The content.</param>
    private static void GenerateFileFromContent(string directory, string fileName, string content)
    {
        string filePath = Path.Combine(directory, fileName);
        // Overwrites any existing file; a null name or directory makes Path.Combine throw before
        // anything is written.
        File.WriteAllText(filePath, content);
    }

    /// <inheritdoc />
    public override object GetTaskInput(object data = null)
    {
        // The input file is written before the context is built, so it exists in the working
        // directory when the executable starts.
        GenerateFileFromContent(GetWorkingDirectory(), InputFileName, InputFileContent);
        
        return new SesamExecutableContext
        {
            WorkingDirectory = GetWorkingDirectory(),
            Arguments = this.Arguments
        };
    }

    /// <inheritdoc />
    public override object GetTaskResult(object data = null)
    {
        return null;
    }
}
