/*
 * These tests run Sesam program commands end to end on executables in the StandIns folder. Each
 * test makes a fresh temporary working folder, builds a command or task, and runs its executable
 * task with the command's own input. It then checks the files the program leaves behind, or the
 * TaskException message. Programs are found either through the version manager, which Register
 * replaces process-wide, or through a batch package environment variable. Tests that set such a
 * variable, or change the current directory, restore it in finally, because both are shared by the
 * whole process.
 */
using GALDALOR.Sesam.Commons.ExecutionModel;
using GALDALOR.Sesam.Commons.Hydro.ExecutionModel.Contexts;
using MELVENIX.ApplicationVersionManager.Core;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.Commons.HydroCommands.Sima;
using MELVENIX.Sesam.Commons.HydroCommands.Tasks;
using MELVENIX.Sesam.Commons.HydroCommands.Wadam;
using MELVENIX.Sesam.Commons.HydroCommands.Wasim;
using Newtonsoft.Json.Linq;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace Tests.Workflows;

/// <summary>
/// The commands of 045/083 run their programs through 013's task: found by the version manager (or a batch
/// node's packages), started in the working folder, exit code checked, output moved up.
/// </summary>
public class AnalysisProgramCommandTests
{
    /// <summary>
    /// AppContext.BaseDirectory is the test output folder bin/&lt;Configuration&gt;/&lt;tfm&gt;/
    /// inside the test project. Going four parents up from &lt;tfm&gt; passes
    /// &lt;Configuration&gt;, bin and the project folder and reaches the folder that contains them.
    /// </summary>
    internal static string Root => new DirectoryInfo(AppContext.BaseDirectory).Parent!.Parent!.Parent!.Parent!.FullName;

    internal static string StandIns => Path.Combine(Root, "stubs", "AnalysisPrograms");

    internal static string NewFolder()
    {
        // The "N" format gives 32 hex digits with no dashes, so every call makes a folder of its
        // own. These folders are not deleted afterwards.
        var folder = Path.Combine(Path.GetTempPath(), "wf-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>The version manager of this machine knows the named applications, installed in the given folder.</summary>
    internal static void Register(string installDir, params string[] names) => RegisterWithExecutable(installDir, null, names);

    internal static void RegisterWithExecutable(string installDir, string exeFilePath, params string[] names)
    {
        // Each registration writes to a new XML file in its own folder, so applications registered
        // by earlier tests are not visible here. Every name gets the same install folder, is
        // marked as the default, and gets the version "1.0-00".
        var service = new AppVersionService(new XmlDataContext(Path.Combine(NewFolder(), "ApplicationVersions.xml")));
        foreach (var name in names)
            service.AppVersionWriter.RegisterApplication(new Application
            {
                Name = name, VersionNumber = "1.0-00", InstallDir = installDir, ExeFilePath = exeFilePath ?? string.Empty, Platform = "64", ProductType = "V",
                IsDefault = true, UserSpecifiedDefault = true,
            });
        // This replaces the default locator for the whole process. The commands in the tests below
        // find their programs through it, so each test that relies on the version manager
        // registers first.
        AppVersionServiceLocator.Default = service;
    }

    [Fact]
    public void WadamCommandRunsTheProgramOfTheVersionManagerAndMovesItsOutputUp()
    {
        Register(StandIns, "Wadam");
        var folder = NewFolder();
        File.WriteAllText(Path.Combine(folder, "WADAM1.FEM"), "IDENT 1 1 3\n");
        // ShouldMoveOutputFiles makes the task move the program's output folder contents up into
        // the working folder. The assertions below show this: the listing is in the folder itself
        // and not under wadam_output.
        var command = new WadamCommand { WorkingDirectory = folder, ShouldMoveOutputFiles = true };

        command.GetExecutableTask().Execute(null, command.GetTaskInput());

        var listing = File.ReadAllText(Path.Combine(folder, "wadam.lis"));
        Assert.Contains("WADAM1.FEM", listing);
        Assert.False(File.Exists(Path.Combine(folder, "wadam_output", "wadam.lis")));
    }

    [Fact]
    public void AFailingProgramFailsTheTaskWithItsMessage()
    {
        Register(StandIns, "Wadam");
        var folder = NewFolder(); // no WADAM1.FEM: the program ends with exit code 2
        var command = new WadamCommand { WorkingDirectory = folder };
        var input = (SesamExecutableContext)command.GetTaskInput();

        var error = Assert.Throws<TaskException>(() => command.GetExecutableTask().Execute(null, input));
        Assert.Contains("Exit code 2", error.Message);
        // The task's failure message is also stored on the input context as TerminationMessage.
        Assert.Equal(error.Message, input.TerminationMessage);
    }

    [Fact]
    public void AnUnknownProgramIsNotStarted()
    {
        Register(StandIns, "Wadam");
        // Only Wadam is registered, so the Wasim solver program cannot be found. The error names
        // both the executable and the application.
        var command = new WasimSolveCommand { WorkingDirectory = NewFolder() };

        var error = Assert.Throws<TaskException>(() => command.GetExecutableTask().Execute(null, command.GetTaskInput()));
        Assert.Contains("wasim_solve.exe of Wasim", error.Message);
    }

    [Fact]
    public void OnABatchNodeTheProgramComesFromItsPackageAndTheCompositeReportsCompletion()
    {
        var folder = NewFolder();
        File.WriteAllText(Path.Combine(folder, "wasim_solve.inp"), "");
        WasimSolveContext completed = null;
        var solve = new WasimSolveSpecificCommand
        {
            Context = new WasimSolveContext { WorkingDirectory = folder, Arguments = "/input=wasim_solve" },
            CompletedHandler = context => completed = context,
        };
        // The package variable points the task at StandIns/bin for Wasim. Calling Register with no
        // names installs an empty version manager, so a Wasim left registered by another test
        // cannot win over the package.
        Environment.SetEnvironmentVariable("AZ_BATCH_APP_PACKAGE_WASIM", Path.Combine(StandIns, "bin"));
        try
        {
            Register(NewFolder()); // the version manager knows no Wasim: the package is used
            // The composite wraps the child's own task input in its input. The test expects
            // CompletedHandler to receive the very same context object once the child finishes.
            var composite = new CompositeExecutableCommand(solve) { RunSequentially = true };
            composite.GetExecutableTask().Execute(null, composite.GetTaskInput(solve.GetTaskInput()));
        }
        finally
        {
            Environment.SetEnvironmentVariable("AZ_BATCH_APP_PACKAGE_WASIM", null);
        }

        Assert.Same(solve.Context, completed);
        // ShouldMoveOutputFiles is not set here, so the listing stays in the program's output
        // subfolder.
        Assert.True(File.Exists(Path.Combine(folder, "wasim_solve_output", "wasim_solve.lis")));
    }

    [Fact]
    public void AVersionedBatchPackageIsNamedWithoutDotsDashesOrTheVersionsSuffix()
    {
        var folder = NewFolder();
        File.WriteAllText(Path.Combine(folder, "wasim_setup.inp"), "");
        // For RequiredVersion "5.2-01_beta", the part from the underscore on is dropped, and dots
        // and dashes become underscores. That gives "5_2_01", so the variable read is
        // AZ_BATCH_APP_PACKAGE_WASIM_5_2_01.
        var task = new SesamExecutableTask<SesamExecutableContext>
        {
            Application = "Wasim", RequiredVersion = "5.2-01_beta", DefaultExecutableName = "wasim_setup.exe", UseShellExecute = false,
        };
        Environment.SetEnvironmentVariable("AZ_BATCH_APP_PACKAGE_WASIM_5_2_01", Path.Combine(StandIns, "bin"));
        try
        {
            task.Execute(null, new SesamExecutableContext { WorkingDirectory = folder, Arguments = "/input=wasim_setup" });
        }
        finally
        {
            Environment.SetEnvironmentVariable("AZ_BATCH_APP_PACKAGE_WASIM_5_2_01", null);
        }

        Assert.True(File.Exists(Path.Combine(folder, "wasim_setup_output", "wasim_setup.lis")));
    }

    [Fact]
    public void GenericSesamCommandRunsTheProgramInItsExecutableFolder()
    {
        var folder = NewFolder();
        File.WriteAllText(Path.Combine(folder, "wasim_setup.inp"), "");
        // ExecutableFolder names where the program is, so this command runs without any version
        // manager registration.
        var command = new MELVENIX.Sesam.Commons.SesamCommands.GenericSesamCommand
        {
            WorkingDirectory = folder, ExecutableFolder = Path.Combine(StandIns, "bin"), Application = "Wasim",
            DefaultExecutableName = "wasim_setup.exe", Arguments = "/input=wasim_setup",
        };

        command.GetExecutableTask().Execute(null, command.GetTaskInput());

        Assert.True(File.Exists(Path.Combine(folder, "wasim_setup.lis")));
    }

    [Fact]
    public void SesamCoreCommandRunsTheScoreHostOfThisProject()
    {
        // The score host built in this project uses the same configuration and target folder names
        // as the tests. It is registered with an explicit ExeFilePath.
        var bin = new DirectoryInfo(AppContext.BaseDirectory);
        var scoreFolder = Path.Combine(Root, "Apps", "score", "bin", bin.Parent!.Name, bin.Name);
        RegisterWithExecutable(scoreFolder, Path.Combine(scoreFolder, "score.exe"), "SesamCore");
        var folder = NewFolder();
        // With IgnoreApplicationExitCode false, the host's nonzero exit for the unknown verb fails
        // the task.
        var command = new MELVENIX.Sesam.Commons.SesamCommands.SesamCore.SesamCoreCommand { WorkingDirectory = folder, Command = "no-such-verb", IgnoreApplicationExitCode = false };

        var error = Assert.Throws<TaskException>(() => command.GetExecutableTask().Execute(null, command.GetTaskInput()));
        Assert.Contains("SesamCore execution failed.", error.Message);
        Assert.True(File.Exists(Path.Combine(folder, "SCORE.MLG"))); // the host's message log of a refused verb
    }

    [Fact]
    public void SimaCommandArgumentsFromJsonAndItsRun()
    {
        Register(StandIns, "SimaLinux");
        var previous = Environment.CurrentDirectory;
        var root = NewFolder();
        // WorkingDirectory "lc1" is relative and is resolved against the current directory. The
        // current directory is therefore set to the temporary root and restored in finally.
        Environment.CurrentDirectory = root;
        try
        {
            var command = new SimaCommand
            {
                WorkingDirectory = "lc1",
                Commands = JObject.Parse("""{ "--commands": "run", "task": "Fixed", "condition": { "name": "Initial" } }"""),
                Inputs = JObject.Parse("""{ "hs": 2.5, "model": { "Directory": "", "Filename": "model.stask", "SharedFolder": false } }"""),
            };
            var input = (SimaTaskInputs)command.GetTaskInput();
            // Each entry of Commands becomes one argument. "--commands" keeps its name, followed
            // by a space and "run". "task" becomes task=Fixed, and the nested object becomes
            // condition=name=Initial. All Inputs entries are joined into one quoted input
            // argument. In it, the model file object becomes a full path under root/lc1.
            Assert.Equal($"--commands run task=Fixed condition=name=Initial   input=\"hs=2.5; model={Path.Combine(root, "lc1", "model.stask")}; \"", input.Arguments);

            command.GetExecutableTask().Execute(null, input);
            Assert.Contains("task=Fixed", File.ReadAllText(Path.Combine(root, "lc1", "sima.log")));
            // The generated shell script must begin with the quoted path of sre in StandIns/bin.
            Assert.StartsWith($"\"{Path.Combine(StandIns, "bin", "sre")}\"", File.ReadAllText(Path.Combine(root, "lc1", "run_sima.sh")));
        }
        finally
        {
            Environment.CurrentDirectory = previous;
        }
    }
}
