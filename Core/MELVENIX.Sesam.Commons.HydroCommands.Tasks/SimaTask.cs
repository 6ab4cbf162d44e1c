/*
 * Runs Sima through a generated script in the load-case folder. PreExecute resolves and creates
 * that folder, then writes the script with the executable path and arguments. On cloud runs it
 * also sets the license variable. The exit code captured in OnApplicationExit is checked in
 * PostExecute after waiting for sima.log to be released. A mismatch is logged, not thrown.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;
using GALDALOR.Sesam.Commons.IO;

namespace MELVENIX.Sesam.Commons.HydroCommands.Tasks;

public class SimaTask : SesamExecutableTask<SimaTaskInputs>
{
    /// <summary>
    /// Windows gets a batch file, and every other OS gets a shell script.
    /// </summary>
    private static readonly string SimaShellScriptFileName = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "run_sima.bat" : "run_sima.sh";

    private string loadCasePath;
    private string sharedFolderDirectory;

    /// <summary>
    /// Keeps its default of 0 unless OnApplicationExit runs before PostExecute.
    /// </summary>
    private int applicationExecutableExitCode;

    protected override void PreExecute(IScope scope, object context)
    {
        LogMessage(scope, "Running SimaTask...");
        LogMessage(scope, $"The OS is '{RuntimeInformation.OSDescription}'");

        if (context is not SimaTaskInputs simaTaskInputs)
        {
            throw new ArgumentException($"The context is not of type '{typeof(SimaTaskInputs)}'");
        }

        string taskWorkingDirectory = simaTaskInputs.WorkingDirectory;
        LogMessage(scope, $"The task working directory is '{taskWorkingDirectory}'");
        string loadCaseFolder = simaTaskInputs.WorkingDirectory;
        LogMessage(scope, $"The load-case folder name '{loadCaseFolder}'");

        // Must be set before DisplayLoadCaseFolderContent and CreateSimaScriptFile, which both
        // read this field.
        loadCasePath = Path.Combine(Environment.CurrentDirectory, loadCaseFolder);
        LogMessage(scope, $"Absolute path of the load-case is '{loadCasePath}'");

        sharedFolderDirectory = simaTaskInputs.SharedFolderDirectory();
        LogMessage(scope, $"The common files directory '{sharedFolderDirectory}'");

        if (!Directory.Exists(loadCasePath))
        {
            LogMessage(scope, "The load-case working does not exist. Creating one for the task.");
            _ = Directory.CreateDirectory(loadCasePath);
        }

        LogMessage(scope, $"The task arguments are '{simaTaskInputs.Arguments}'");

        LogMessage(scope, "LoadCase Folder Content:");
        DisplayLoadCaseFolderContent();

        string simaPath = GetApplicationExecutablePath();
        CreateSimaScriptFile(scope, simaPath, simaTaskInputs.Arguments);

        // Only set license for cloud run as local run depends on a Sima configuration file to be available from Sima installation.
        if (simaTaskInputs.IsCloudRun())
        {
            LogMessage(scope, "Setting SIMA license for Cloud Run deployment");
            SetSimaLicenseFile();
        }
    }

    protected override void OnApplicationExit(IScope scope, SimaTaskInputs context, int exitCode)
    {
        applicationExecutableExitCode = exitCode;
    }

    protected override void PostExecute(IScope scope, object context)
    {
        if (context is not SimaTaskInputs simaTaskInputs)
        {
            throw new ArgumentException($"The context is not of type '{typeof(SimaTaskInputs)}'");
        }

        // Waits for Sima to release the log before the result is reported.
        WaitUntilLogFileIsUnlocked(simaTaskInputs);

        int returnCode = applicationExecutableExitCode;

        if (returnCode != ExpectedReturnCode)
        {
            string errorMessage = $"Sima Task did not complete successfully. " +
                                  $"Expected return code: {ExpectedReturnCode}, but received: {returnCode}. " +
                                  $"Please refer to 'sima.log' for more details.";
            LogErrorMessage(scope, errorMessage);
        }
    }

    private static void WaitUntilLogFileIsUnlocked(SimaTaskInputs context)
    {
        var logList = new List<string>() { "**/sima.log" };
        string logFile = FileHelper.FindFiles(context.WorkingDirectory, logList, new List<string>(), false).FirstOrDefault();
        if (string.IsNullOrEmpty(logFile))
        {
            // With no log found, a single 500 ms pause is the only wait.
            Thread.Sleep(500);
            return;
        }

        // Just try 10 times
        for (var i = 0; i < 10; i++)
        {
            try
            {
                using FileStream _ = File.Open(logFile, FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                // Maybe something went wrong. Wait a bit and try again.

                // The log file may have been locked by Sima...
                Thread.Sleep(500);
                continue;
            }

            break;
        }
    }

    private void DisplayLoadCaseFolderContent()
    {
        string[] fileNames = Directory.GetFiles(loadCasePath);
        foreach (string fileName in fileNames)
        {
            System.Console.WriteLine(fileName);
        }
    }

    private void CreateSimaScriptFile(IScope scope, string simaPath, string arguments)
    {
        try
        {
            var shellScriptFileName = Path.Combine(loadCasePath, SimaShellScriptFileName);
            LogMessage(scope, $"Creating the '{shellScriptFileName}'");
            // The quoted path keeps spaces in it intact, e.g. `"/opt/sima/sre" a=1 input="x=2; "`.
            File.WriteAllText(shellScriptFileName, $"\"{simaPath}\" {arguments}");
        }

        catch (Exception e)
        {
            LogErrorMessage(scope, $"Failed to create '{SimaShellScriptFileName}' file: '{e.Message}'");
            // Rethrows after logging, so PreExecute fails.
            throw;
        }
    }

    private void SetSimaLicenseFile()
    {
        string licenseFilesDirectory = GetApplicationDeploymentDirectory("SimaLicenses", string.Empty);
        // Set on the current process environment before the application runs.
        Environment.SetEnvironmentVariable("SIMA_LICENSE_FILE", Path.Combine(
            licenseFilesDirectory, "sintef_ocean.lic"));
    }
}
