/*
 * Serializable command that carries Sima inputs and commands as raw JSON and produces both the
 * task to run and its input. GetExecutableTask configures a SimaTask for the current platform.
 * GetTaskInput turns the JSON into an argument string and a normalized working directory.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

using OBBEBEX.One.TaskExecution.ExecutionModel;
using MELVENIX.One.Workflow.CommandModel;
using MELVENIX.Sesam.Commons.HydroCommands.Tasks;
using MELVENIX.Sesam.Commons.SesamCommands;
using Newtonsoft.Json.Linq;

namespace MELVENIX.Sesam.Commons.HydroCommands.Sima;

[DataContract]
public class SimaCommand : ExecutableCommandBase
{
    [DataMember] public JObject Inputs { get; set; } = null!;

    [DataMember] public JObject Commands { get; set; } = null!;

    public override IExecutableTask GetExecutableTask()
    {
        return new SimaTask
        {
            DefaultExecutableName = ExecutableFileName(),
            Application = ApplicationPackage(),
            SkipApplicationFind = !string.IsNullOrEmpty(ExecutableFolder),
            ExecutableFolder = ExecutableFolder,
            UseShellExecute = false,
            RedirectStandardStreamsToConsole = true,
            ShouldMoveOutputFiles = ShouldMoveOutputFiles,
            OutputFilesToInclude = OutputFilesToInclude,
            OutputFilesToExclude = OutputFilesToExclude
        };
    }

    public override object GetTaskInput(object? input = null)
    {
        // Seperate the load case directory path using system directory separator
        var separatedWorkingDirectory = WorkingDirectory.Replace('\\', Path.DirectorySeparatorChar);
        // The builder resolves file paths against the current directory at this call, so the call
        // must happen where the task will run.
        var simaCmdArgBuilder = new SimaCmdArgBuilder(Inputs, Commands, separatedWorkingDirectory);
        var simaTaskInputs = new SimaTaskInputs
        {
            WorkingDirectory = separatedWorkingDirectory,
            Arguments = simaCmdArgBuilder.GetArguments(),
            Name = ApplicationPackage()
        };
        return simaTaskInputs;
    }

    public override object GetTaskResult(object? result = null)
    {
        return null!;
    }

    /// <summary>
    /// Any non-Linux platform gets the .exe name.
    /// </summary>
    private static string ExecutableFileName() => RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? "sre" : "sre.exe";

    private static string ApplicationPackage() =>
        RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? "SimaLinux" : "Sima";
}
