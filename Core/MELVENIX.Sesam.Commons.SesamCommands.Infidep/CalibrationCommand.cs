using System;
using System.IO;
using System.Runtime.Serialization;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;
using OBBEBEX.Sesam.Commons.ExecutionModel.Tasks;

namespace MELVENIX.Sesam.Commons.SesamCommands.Infidep;

/// <summary>
/// Command to run the splice calibration PowerShell script
/// </summary>
public class CalibrationCommand : ExecutableCommandBase
{
    /// <summary>
    /// Gets or sets the calibration directory containing the RunCalibration.ps1
    /// </summary>
    [DataMember]
    public string CalibrationDirectory
    {
        get => calibrationDirectory;
        // Null or empty values are ignored, keeping the value read from the environment at
        // construction.
        set
        {
            if (!string.IsNullOrEmpty(value))
                calibrationDirectory = value;
        }
    }

    /// <summary>
    /// Defaults to the batch application package directory taken from the environment, and stays
    /// null if the variable is not set.
    /// </summary>
    private string calibrationDirectory = Environment.GetEnvironmentVariable("AZ_BATCH_APP_PACKAGE_INFIDEPSPLICECALIBRATION");

    /// <summary>
    /// The name of the input parameters file
    /// </summary>
    [DataMember]
    public string InputParametersFileName { get; set; } = "input.json";

    /// <summary>
    /// The name of the Pisa results file passed to the calibration script
    /// </summary>
    [DataMember]
    public string PisaResultsFileName { get; set; } = "pisa_results.json";

    /// <inheritdoc />
    public override IExecutableTask GetExecutableTask()
    {
        // PowerShell is always launched from the system folder under SYSTEMROOT, so application
        // lookup is skipped regardless of ExecutableFolder.
        return new GenericSesamTask()
        {
            DefaultExecutableName = "powershell.exe",
            Application = "InfidepSpliceCalibration",
            ExecutableFolder = Path.Combine(Environment.GetEnvironmentVariable("SYSTEMROOT"), "System32\\WindowsPowerShell\\v1.0\\"),
            SkipApplicationFind = true,
            UseShellExecute = false,
            RedirectStandardStreamsToConsole = true,
            ShouldMoveOutputFiles = ShouldMoveOutputFiles,
            OutputFilesToInclude = OutputFilesToInclude,
            OutputFilesToExclude = OutputFilesToExclude
        };
    }

    /// <inheritdoc />
    public override object GetTaskInput(object data = null)
    {
        // -NoProfile keeps user profile scripts from running first; the script path is not quoted,
        // so a calibration directory with spaces splits the argument.
        return new SesamExecutableContext()
        {
            WorkingDirectory = GetWorkingDirectory(),
            Arguments = $"-NoProfile {CalibrationDirectory}\\RunCalibration.ps1 -InputParametersFile \"{InputParametersFileName}\" -PisaResultsFile \"{PisaResultsFileName}\""
        };
    }

    /// <inheritdoc />
    public override object GetTaskResult(object data = null)
    {
        return null;
    }
}
