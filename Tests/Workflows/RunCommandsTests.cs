/*
 * Builds chains of workflow commands in a CompositeExecutableCommand and runs them one after
 * another in a fresh folder. One test checks the file each step leaves behind: the JSON input, the
 * filled journal and score's log. The other checks that a failing copy stops the later commands
 * unless ContinueOnError is set, and that the run throws either way.
 */
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.Commons.SesamCommands.SesamCore;
using MELVENIX.SesamX.SesamWorkflows.Commands.CopyFile;
using MELVENIX.SesamX.SesamWorkflows.Commands.CreateDirectories;
using MELVENIX.SesamX.SesamWorkflows.Commands.InputFile;
using MELVENIX.SesamX.SesamWorkflows.Concepts.Uls.ExecutionModel;

namespace Tests.Workflows;

/// <summary>
/// A run's commands of 014, one after another as its check commands chain them: the run folder, the user's
/// command file copied in, the JSON input written, the time placeholders filled, then `score` (045/013).
/// </summary>
public class RunCommandsTests
{
    [Fact]
    public void ARunsCommandsPrepareItsFolderAndRunScoreInIt()
    {
        var bin = new DirectoryInfo(AppContext.BaseDirectory);
        // score's build output is looked up under Apps/score/bin with the same configuration and
        // target folder names as the test's own bin folder, so both must be built the same way.
        var scoreFolder = Path.Combine(AnalysisProgramCommandTests.Root, "Apps", "score", "bin", bin.Parent!.Name, bin.Name);
        AnalysisProgramCommandTests.RegisterWithExecutable(scoreFolder, Path.Combine(scoreFolder, "score.exe"), "SesamCore");
        var workspace = AnalysisProgramCommandTests.NewFolder();
        var template = Path.Combine(workspace, "buckling.jnl");
        // The two placeholders are replaced by the substitutor's StartTime and EndTime: 30 and
        // 630.5 turn this line into "... UNIT-TIME 30 630.5 1" in uls.jnl.
        File.WriteAllText(template, "DEFINE TIME-HISTORY-BUCKLING-TIME UNIT-TIME #BUCKLINGSTART# #BUCKLINGEND# 1");
        var run = Path.Combine(workspace, "Runs", "DLC1.1", "uls");

        // The order is needed. The folder must exist before the copy, the copied template before
        // the substitution, and the input files before score runs in the folder.
        var commands = new CompositeExecutableCommand(
            new CreateDirectoriesCommand().AddDirectory(run),
            new CopyFilesCommand { SourceDestinationDictionary = { [template] = Path.Combine(run, "template.jnl") } },
            new InputFileCommand { WorkingDirectory = run, Specification = new Dictionary<string, object> { ["Name"] = "DLC1.1", ["Duration"] = 600.0 } },
            new InputFilePlaceholderSubstitutorCommand { InputFile = Path.Combine(run, "template.jnl"), OutputFile = Path.Combine(run, "uls.jnl"), StartTime = 30, EndTime = 630.5 },
            new SesamCoreCommand { Command = "uls", WorkingDirectory = run })
        { RunSequentially = true, FetchInput = true };
        commands.GetExecutableTask().Execute(null, commands.GetTaskInput());

        // The double 600.0 is expected to be written as 600 in the JSON.
        Assert.Contains("\"Duration\": 600", File.ReadAllText(Path.Combine(run, "SesamCore_input.json")));
        Assert.Equal("DEFINE TIME-HISTORY-BUCKLING-TIME UNIT-TIME 30 630.5 1", File.ReadAllText(Path.Combine(run, "uls.jnl")));
        Assert.True(File.Exists(Path.Combine(run, "SCORE.MLG"))); // score ran in the run folder
    }

    [Fact]
    public void AFailingCommandStopsTheRestUnlessContinueOnError()
    {
        var folder = AnalysisProgramCommandTests.NewFolder();
        var created = Path.Combine(folder, "after");
        // The copy's source never exists, so the first command fails. Whether the second command's
        // folder exists afterwards shows whether the chain went past the failure.
        CompositeExecutableCommand Chain(bool continueOnError) => new(
            new CopyFilesCommand { SourceDestinationDictionary = { [Path.Combine(folder, "missing.jnl")] = Path.Combine(folder, "copy.jnl") } },
            new CreateDirectoriesCommand().AddDirectory(created))
        { RunSequentially = true, FetchInput = true, ContinueOnError = continueOnError };

        var stopped = Chain(false);
        Assert.ThrowsAny<Exception>(() => stopped.GetExecutableTask().Execute(null, stopped.GetTaskInput()));
        Assert.False(Directory.Exists(created));

        var continued = Chain(true);
        // With ContinueOnError the later command still runs, yet the failure still surfaces as an
        // exception.
        Assert.ThrowsAny<Exception>(() => continued.GetExecutableTask().Execute(null, continued.GetTaskInput()));
        Assert.True(Directory.Exists(created));
    }
}
