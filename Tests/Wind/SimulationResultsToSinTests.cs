/*
 * Tests the conversion of simulation output into structural results. Inline JSON describes one
 * tower member whose two ends carry six loads at two time steps, and a small project file gives
 * its geometry and material. The first test runs the converter task for a load case and reads the
 * resulting SIN file back through a reader. The second converts one member end into a
 * tab-separated interface file and expects a message for an end that cannot be found.
 * SimulationRun places both files in a "simulation" subfolder under the run name "run1".
 */
using GALDALOR.Sesam.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.Wind.Bladed.BladedToSesamBackgroundWorkers;
using MELVENIX.Sesam.Wind.Bladed.LoadFileConverter;
using MELVENIX.Sesam.Wind.Workflow;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using SesamWindModel;

namespace Tests.Wind;

/// <summary>
/// The wind back end: a load case's simulation project file and run results (through the results
/// library's stand-in) become its SIN results file, through 145's conversion chain; one member end's loads
/// become an interface file.
/// </summary>
public class SimulationResultsToSinTests : IDisposable
{
    /// <summary>
    /// A fresh project folder for each test, deleted recursively in Dispose.
    /// </summary>
    private readonly string project = Directory.CreateTempSubdirectory("wind-simulation").FullName;

    public void Dispose() => Directory.Delete(project, true);

    // One tower member (nodes 1-2), both ends' six member loads at two time steps (rows: end 1, end 2).
    private const string Results = """
        { "runs": [ { "name": "run1", "groups": [ { "name": "Tower member loads: body-fixed coordinates",
            "axes": [ { "name": "Time", "siUnit": "s", "start": 0, "step": 0.5 }, { "name": "Member end", "values": [1, 2] } ],
            "variables": [ { "name": "Tower Fx", "data": [[10, 30], [20, 40]] }, { "name": "Tower Fy", "data": [[1, 1], [1, 1]] },
                           { "name": "Tower Fz", "data": [[2, 2], [2, 2]] }, { "name": "Tower Mx", "data": [[3, 3], [3, 3]] },
                           { "name": "Tower My", "data": [[4, 4], [4, 4]] }, { "name": "Tower Mz", "data": [[5, 5], [5, 5]] } ] } ] } ] }
        """;

    /// <summary>
    /// The project file read as "run1.$PJ". ELSTNS places the one member between nodes 1 and 2, and
    /// its single material line is tab separated.
    /// </summary>
    private const string ProjectFile = "TCLOCAL 0 0 0\n0 0 10\nELSTNS 1 2\nWALLTHICK 0.05 0.05\nTDIAM 5 5\nTZORNT 1 0 0\n"
        + "MATERIAL 'Steel' 'Steel'\nNOMATS 1\nSteel\t7850\t2.1E+11\t8.077E+10\t3.55E+08\n";

    /// <summary>
    /// Returns the run path without an extension. The project file takes the run's base name, and
    /// the results JSON sits beside it.
    /// </summary>
    private string SimulationRun()
    {
        var simulation = Directory.CreateDirectory(Path.Combine(project, "simulation")).FullName;
        File.WriteAllText(Path.Combine(simulation, "calcresults.json"), Results);
        File.WriteAllText(Path.Combine(simulation, "run1.$PJ"), ProjectFile);
        return Path.Combine(simulation, "run1");
    }

    [Fact]
    public void TheConversionChainTurnsTheRunOfTheCombinationIntoTheLoadCaseSinResultsFile()
    {
        // The return value is not needed here, because the load case names the run by its folder
        // and file name.
        SimulationRun();
        var folder = Directory.CreateDirectory(Path.Combine(project, "DLC1")).FullName;
        // All paths lie under the project folder. The load case's working folder is where the SIN
        // file is looked for afterwards.
        var loadCase = new SesamWindLoadcase
        {
            Model = new SesamWindExtensionSetUp { ProjectSettings = new SesamWindExtensionSetUpProjectSettings { StructureFile = "Jacket_T1.FEM" } },
            Combination = new SesamWindExtensionSetUpWaveWindCombination { Name = "DLC1", BladedOutputFilesFolder = "simulation", BladedOutputFilesName = "run1" },
            ProjectDirectory = project, InitialWorkingDirectory = folder, WorkingDirectory = folder,
            StructureFilePath = Path.Combine(project, "Jacket_T1.FEM"),
            RunBladedToSinConverter = true,
        };

        // The task is created from its repository definition and executed in a scope built around
        // the load case.
        var task = TaskRepository.GetTaskDefinition(TaskRepository.BladedToSinConverterTask).CreateTask();
        task.Execute(new Scope(task, loadCase), loadCase);

        // The SIN file name is found from the load case's root prefix, number 1 and the folder.
        var sin = Path.Combine(folder, ExecutionFileHelper.FindRSinFileName(loadCase.RootPrefix, 1, folder));
        // The reader gets a working folder of its own, "read", inside the project.
        using var reader = SifDataReaderFactory.Create(Directory.CreateDirectory(Path.Combine(project, "read")).FullName, sin, false);
        // CreateModel returns 0 when the model was read.
        Assert.Equal(0, reader.CreateModel());
        // SetFirstTimeReadAll is called before each ReadAll of a card type.
        reader.SetFirstTimeReadAll("GNODE");
        // The one member gives two nodes.
        Assert.Equal(2, reader.ReadAll("GNODE").Count);
        // The values are sorted before comparing, so the record order does not matter. End 1's Fx
        // is 10 then 30.
        reader.SetFirstTimeReadAll("RVFORCES");
        // the start end's Fx at each time step
        Assert.Equal([10.0, 30.0], reader.ReadAll("RVFORCES").Select(forces => forces[5]).Order());
    }

    [Fact]
    public void OneMemberEndOfTheRunBecomesAnInterfaceFileAndAMemberEndNotInTheProjectIsNamed()
    {
        var run = SimulationRun();
        var resultsFile = new BladedFile(run, run + ".$PJ");

        // Each tuple pairs a node with a member end. The refusal for (2, 1) reads "node 2 on end
        // 1".
        var converted = Assert.Single(ConverterThreadStarter.ConvertToInterfaceFile(resultsFile, project, Tuple.Create(1, 2), run + ".$PJ"));
        var missing = Assert.Single(ConverterThreadStarter.ConvertToInterfaceFile(resultsFile, project, Tuple.Create(2, 1), run + ".$PJ"));

        // The interface file is named after the run and written into the folder passed in.
        var lines = File.ReadAllLines(Path.Combine(project, "run1.interface"));
        Assert.StartsWith("Converted to: ", converted);
        // This line holds time 0.5, end 2's Fx of 40 at that step, then Fy to Mz of 1 to 5. The
        // values are tab separated and parsed with the invariant culture.
        Assert.Equal([0.5, 40, 1, 2, 3, 4, 5], lines[1].Split('\t').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)));
        Assert.Contains("node 2 on end 1 cannot be found", missing);
    }
}
