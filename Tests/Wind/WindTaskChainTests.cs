/*
 * Drives the wind load-case tasks directly on a SesamWindLoadcase and, from Start on, the whole
 * manager run on a workspace, checking the files each step leaves in the load-case folder. The
 * analysis programs are found through AZ_BATCH_APP_PACKAGE_<PROGRAM> environment variables. Each
 * test points these at the bin folder under AnalysisProgramCommandTests.StandIns and clears them
 * again, because the variables are shared by the whole process. The record ApplicationsUsed.xml,
 * read back as the fatigue results model, lists the programs a chain ran, in order. The later
 * tests also check the exit codes of Program.Run and the input files it generates for the solver,
 * the seismic loads and the accumulation.
 */
using GALDALOR.Sesam.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Contexts;
using GALDALOR.Sesam.Wind.ExecutionModel.Tasks;
using MELVENIX.Sesam.Wind.Helpers.Core;
using MELVENIX.Sesam.Wind.InputCreator;
using MELVENIX.Sesam.Wind.Workflow;
using MELVENIX.Sesam.Results.Floating.Accumulation;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using SesamWindModel;
using System.Text.Json;
using Tests.Workflows;
using WindResults = SesamWindFatigueResults.SesamWindFatigueResults;
using static Tests.SifText;

namespace Tests.Wind;

/// <summary>
/// The load-case steps of 123 run on 034's engine, as the wind manager runs them past its licence
/// check (the tests begin behind it): the analysis programs are the stand-ins, found through the
/// batch-node application packages.
/// </summary>
public class WindTaskChainTests : IDisposable
{
    /// <summary>
    /// One project folder per test instance, deleted with everything it holds in Dispose.
    /// </summary>
    private readonly string project = Directory.CreateTempSubdirectory("wind-chain").FullName;

    public void Dispose()
    {
        // Two tests set the Wasim variable without a finally block of their own, so clearing it
        // here keeps it from reaching later tests.
        Environment.SetEnvironmentVariable("AZ_BATCH_APP_PACKAGE_WASIM", null);
        Directory.Delete(project, true);
    }

    private SesamWindLoadcase LoadCase()
    {
        // Created on each call, but CreateDirectory leaves an existing folder as it is, so every
        // load case within one test shares the folder DLC1.
        var folder = Directory.CreateDirectory(Path.Combine(project, "DLC1")).FullName;
        // The working and initial working directories are the same folder. The timing values 20
        // and 0.5 are the ones the snapshots test finds again in the record.
        return new SesamWindLoadcase
        {
            Model = new SesamWindExtensionSetUp
            {
                ProjectSettings = new SesamWindExtensionSetUpProjectSettings
                {
                    StructureFile = "Jacket_T1.FEM", SimulationLength = 20, TimeStep = 0.5, TimeIncrement = 0.5, OutputPostProcessingTimeIncrement = 0.5,
                },
            },
            Combination = new SesamWindExtensionSetUpWaveWindCombination { Name = "DLC1", UniqueId = "u_1", OffsetTime = 10 },
            ProjectDirectory = project,
            InitialWorkingDirectory = folder,
            WorkingDirectory = folder,
            StructureFilePath = Path.Combine(project, "Jacket_T1.FEM"),
            RunFloatingWasimSnapshots = true,
        };
    }

    /// <summary>
    /// Each task runs in a Scope built from the task and the load case, and receives the same load
    /// case again as its argument.
    /// </summary>
    private static void Run(IExecutableTask task, SesamWindLoadcase loadCase) => task.Execute(new Scope(task, loadCase), loadCase);

    [Fact]
    public void TheSnapshotsStepWritesItsInputRunsWasimAndRecordsTheRun()
    {
        Environment.SetEnvironmentVariable("AZ_BATCH_APP_PACKAGE_WASIM", Path.Combine(AnalysisProgramCommandTests.StandIns, "bin"));
        var loadCase = LoadCase();
        // Only the template is placed in the project; the task writes the filled input into the
        // load-case folder.
        WasimInputFile.CopyTemplateWasimInpToFolder(project, "Wasim_snapshots.inp");

        Run(new WasimSnapshotsTask(), loadCase);

        var input = File.ReadAllText(Path.Combine(loadCase.WorkingDirectory, "Wasim_snapshots.inp"));
        Assert.Contains("Wasim_solve.inp", input);
        Assert.Contains("Wasim_snap", input);
        // The listing shows that the program was given the snapshots input by name.
        Assert.Contains("/input=Wasim_snapshots", File.ReadAllText(Path.Combine(loadCase.WorkingDirectory, "Wasim_snapshots.lis")));
        // The run is recorded in the results model, which holds just this one application with its
        // start and end times and the timing copied from the project settings.
        var record = XmlSerialization<WindResults>.Deserialize(Path.Combine(loadCase.WorkingDirectory, "ApplicationsUsed.xml"));
        var run = Assert.Single(record.ApplicationsUsed);
        Assert.Equal("Wasim_Snapshots", run.Name);
        Assert.True(run.EndTime >= run.StartTime);
        Assert.True(record.AnalysisInformation.Timing.SimulationLength == 20 && record.AnalysisInformation.Timing.TimeStep == 0.5);
    }

    [Fact]
    public void ALoadCaseWithoutItsCombinationIsRefusedBeforeAnyProgramStarts()
    {
        Environment.SetEnvironmentVariable("AZ_BATCH_APP_PACKAGE_WASIM", Path.Combine(AnalysisProgramCommandTests.StandIns, "bin"));
        var loadCase = LoadCase();
        // With no combination the task throws, and the empty folder afterwards shows that it did
        // so before writing any input.
        loadCase.Combination = null;

        Assert.ThrowsAny<Exception>(() => Run(new WasimSnapshotsTask(), loadCase));
        Assert.Empty(Directory.GetFiles(loadCase.WorkingDirectory));
    }

    [Fact]
    public void AStructureFileMissingFromTheLoadCaseFolderIsReportedAsNotModifiedForTheSuperelement()
    {
        var loadCase = LoadCase();

        // No structure file exists anywhere in this load case. The superelement change therefore
        // yields an empty string, and AddBntrcosForSuperelement returns false.
        Assert.Equal("", GALDALOR.Sesam.Wind.ExecutionModel.Helpers.ExecutionFileHelper.ModifyForSuperelement(loadCase, 9.81, true, out _));
        Assert.False(GALDALOR.Sesam.Wind.ExecutionModel.Helpers.ExecutionFileHelper.AddBntrcosForSuperelement(loadCase, null));
    }

    [Fact]
    public void CleanUpDeletesTheFilesOfItsPatternsAndKeepsTheExcludedOnes()
    {
        var loadCase = LoadCase();
        foreach (var name in new[] { "WAJAC.LIS", "SESTRA.LIS", "Jacket_R1.SIN", "keep.LIS", "p.LIS" })
            File.WriteAllText(Path.Combine(loadCase.WorkingDirectory, name), "");
        // Every .LIS file matches the delete pattern, but keep.LIS is excepted by the exclude
        // pattern, and the .SIN file matches no pattern at all.
        loadCase.CleanUpData = new CleanUpData
        {
            CleanUpSpecifications = [new DeleteSpecification { DeletePatterns = ["*.LIS"], ExcludePatterns = ["keep.LIS"] }],
        };

        Run(new CleanUpTask(), loadCase);

        // Of the five files, WAJAC.LIS, SESTRA.LIS and p.LIS are removed; the sorted remaining
        // names are compared.
        Assert.Equal(new[] { "Jacket_R1.SIN", "keep.LIS" }, Directory.GetFiles(loadCase.WorkingDirectory).Select(Path.GetFileName).Order());
    }

    [Fact]
    public void TheWaveLoadsStepFillsTheSeaStateTemplateWithTheCombinationsWavesAndRunsWajac()
    {
        Environment.SetEnvironmentVariable("AZ_BATCH_APP_PACKAGE_WAJAC", Path.Combine(AnalysisProgramCommandTests.StandIns, "bin"));
        // The variable is cleared in finally, so a failing assertion does not leave it set.
        try
        {
            var loadCase = LoadCase();
            loadCase.UseMultipleLoadsFiles = true;
            // The template below is copied as WAJAC_1.INP, which carries the same number as
            // SeaStateFileNumber.
            loadCase.Combination.SeaStateFileNumber = 1;
            (loadCase.Combination.WaveHeight, loadCase.Combination.ZeroCrossingPeriod, loadCase.Combination.Gamma) = ("3.5", "8.25", "3.3");
            (loadCase.Combination.WaveHeightEnabled, loadCase.Combination.WavePeriodEnabled, loadCase.Combination.PeakShapeEnabled) = (true, true, true);
            (loadCase.Combination.SpectrumEnabled, loadCase.Combination.WaveSpectrum) = (true, 2);
            loadCase.Model.ProjectSettings.Depth = 30;
            // A structure file with a single IDENT card; the step copies it into the working
            // folder, as checked below.
            File.WriteAllText(loadCase.StructureFilePath, "IDENT     1.00000000E+00  1.00000000E+00  3.00000000E+00  0.00000000E+00\n");
            WajacInputFile.CopyTemplateWajacInpToFolder(project, "WAJAC_1.INP");

            Run(new WajacTask(), loadCase);

            var input = File.ReadAllText(Path.Combine(loadCase.WorkingDirectory, "WAJAC.INP"));
            Assert.Contains("Jacket_", input);
            // The combination's wave height 3.5 reaches the filled input, next to the structure
            // prefix.
            Assert.Contains("3.5", input);
            Assert.True(File.Exists(Path.Combine(loadCase.WorkingDirectory, "Jacket_T1.FEM")));
            Assert.Contains("/input=WAJAC.INP", File.ReadAllText(Path.Combine(loadCase.WorkingDirectory, "WAJAC.LIS")));
        }
        finally
        {
            Environment.SetEnvironmentVariable("AZ_BATCH_APP_PACKAGE_WAJAC", null);
        }
    }

    [Fact]
    public void TheSolverStepWritesSestraInputForTheLoadsFilesOfTheLoadCaseAndRunsSestra()
    {
        Environment.SetEnvironmentVariable("AZ_BATCH_APP_PACKAGE_SESTRA", Path.Combine(AnalysisProgramCommandTests.StandIns, "bin"));
        try
        {
            var loadCase = LoadCase();
            loadCase.UseMultipleLoadsFiles = true;
            File.WriteAllText(loadCase.StructureFilePath, "IDENT     1.00000000E+00  1.00000000E+00  3.00000000E+00  0.00000000E+00\n");

            Run(new MLFSestraTask(), loadCase);

            var input = File.ReadAllText(Path.Combine(loadCase.WorkingDirectory, "SESTRA.INP"));
            Assert.Contains("Jacket_", input);
            // The input holds an RNAM line with the same X_ prefix as the X_R1.SIN results file
            // the chain test below expects.
            Assert.Contains("RNAM X_ NORSAM", input);
            Assert.Contains("/input=SESTRA.INP", File.ReadAllText(Path.Combine(loadCase.WorkingDirectory, "SESTRA.LIS")));
            // Only the solver run is recorded in this load case's folder.
            Assert.Equal("Sestra", Assert.Single(XmlSerialization<WindResults>.Deserialize(Path.Combine(loadCase.WorkingDirectory, "ApplicationsUsed.xml")).ApplicationsUsed).Name);
        }
        finally
        {
            Environment.SetEnvironmentVariable("AZ_BATCH_APP_PACKAGE_SESTRA", null);
        }
    }

    /// <summary>
    /// Sets AZ_BATCH_APP_PACKAGE_ followed by each given program name, for example
    /// AZ_BATCH_APP_PACKAGE_WAJAC, to the bin folder. It then runs the test body and clears every
    /// one of these variables in finally, whether the body passes or throws.
    /// </summary>
    private static void WithStandIns(Action run, params string[] programs)
    {
        foreach (var program in programs)
            Environment.SetEnvironmentVariable("AZ_BATCH_APP_PACKAGE_" + program, Path.Combine(AnalysisProgramCommandTests.StandIns, "bin"));
        try
        {
            run();
        }
        finally
        {
            foreach (var program in programs)
                Environment.SetEnvironmentVariable("AZ_BATCH_APP_PACKAGE_" + program, null);
        }
    }

    /// <summary>
    /// Returns the names of the recorded runs, in order, from the record in the initial working
    /// directory.
    /// </summary>
    private static string[] ProgramsRun(SesamWindLoadcase loadCase)
        => XmlSerialization<WindResults>.Deserialize(Path.Combine(loadCase.InitialWorkingDirectory, "ApplicationsUsed.xml")).ApplicationsUsed.Select(a => a.Name).ToArray();

    [Fact]
    public void TheWaveWindChainOfTheWorkflowRunsWaveLoadsTheSolverAndThePostProcessingInTheLoadCaseFolder() => WithStandIns(() =>
    {
        var loadCase = LoadCase();
        (loadCase.RunWajac, loadCase.RunSestra, loadCase.RunPostProcessing, loadCase.UseMultipleLoadsFiles) = (true, true, true, true);
        // Sea state 1 matches the WAJAC_1.INP template copied below; the four Run flags set just
        // before switch on wave loads, solver and post-processing.
        loadCase.Combination.SeaStateFileNumber = 1;
        (loadCase.Combination.WaveHeight, loadCase.Combination.ZeroCrossingPeriod, loadCase.Combination.WaveHeightEnabled, loadCase.Combination.WavePeriodEnabled) = ("3.5", "8.25", true, true);
        loadCase.Model.ProjectSettings.Depth = 30;
        File.WriteAllText(loadCase.StructureFilePath, "IDENT     1.00000000E+00  1.00000000E+00  3.00000000E+00  0.00000000E+00\n");
        WajacInputFile.CopyTemplateWajacInpToFolder(project, "WAJAC_1.INP");

        // The workflow's own definition of the wave-wind load-case chain is created and run as one
        // task.
        Run(TaskRepository.GetTaskDefinition(TaskRepository.WaveWindLoadCaseAnalysisTask).CreateTask(), loadCase);

        // The files of all three steps lie in the load-case folder, with the solver's results
        // under the X_ prefix.
        foreach (var file in new[] { "WAJAC.INP", "WAJAC.LIS", "SESTRA.INP", "SESTRA.LIS", "X_R1.SIN" })
            Assert.True(File.Exists(Path.Combine(loadCase.InitialWorkingDirectory, file)), file);
        // Wave loads, solver and Framework must appear in exactly this order.
        Assert.Equal(["Wajac", "Sestra", "Framework"], ProgramsRun(loadCase));
        // The post-processing runs Framework on the solver's results in its own folder, on the journal filled in for the load case.
        var frameworkFolder = Assert.Single(Directory.GetDirectories(loadCase.InitialWorkingDirectory, "FW*"));
        // The journal copied into that folder selects load cases 21 to 41 for this load case.
        Assert.Contains("SELECT LOAD-CASE 21 TO 41", File.ReadAllText(Path.Combine(frameworkFolder, "Framework_const.jnl")));
        // The listing under framework_output records the full path of the journal the program was
        // given.
        Assert.Contains("/command=" + Path.Combine(frameworkFolder, "Framework_const.jnl"), File.ReadAllText(Path.Combine(frameworkFolder, "framework_output", "framework.lis")));
    }, "WAJAC", "SESTRA", "FRAMEWORK");

    [Fact]
    public void TheFloatingChainOfTheWorkflowSetsUpWasimOnTheModelAndTheCoupledWavesAndRunsItsSteps() => WithStandIns(() =>
    {
        // The flags set next run setup, solve and stru but not snapshots, so the record below
        // holds three Wasim steps.
        var loadCase = LoadCase();
        (loadCase.RunFloatingWasimSetup, loadCase.RunFloatingWasimSolve, loadCase.RunFloatingWasimSnapshots, loadCase.RunFloatingWasimStru) = (true, true, false, true);
        var settings = loadCase.Model.ProjectSettings;
        (settings.StructureType, settings.CoupledAnalysisType, settings.WasimSsgFile, settings.Depth) = (StructureType.Floating, CoupledAnalysisType.SIMA, "hull.ssg", 100);
        (loadCase.Combination.SimaOutputFilesFolder, loadCase.Combination.SimaOutputFilesName) = ("sima", "run1");
        // The hull file is referenced by name in the settings and must be copied into the
        // load-case folder, as checked below.
        File.WriteAllText(Path.Combine(project, "hull.ssg"), "");
        Directory.CreateDirectory(Path.Combine(project, "sima"));
        // Three leading lines followed by two rows of components; the model data later reports 2
        // wave components.
        File.WriteAllLines(Path.Combine(project, "sima", "run1.wavecomponents"), ["h1", "h2", "h3", "0.1 1.0 0", "0.2 0.5 0"]);
        // Two nodes and one element joining them, so the counts read from the model are 2 and 1.
        File.WriteAllText(loadCase.StructureFilePath, Card("IDENT", 1, 1, 3) + Card("GNODE", 1, 1, 6, 123456) + Card("GNODE", 2, 2, 6, 123456)
            + Card("GCOORD", 1, 0, 0, 0) + Card("GCOORD", 2, 0, 0, 5) + Card("GELMNT1", 1, 1, 15, 0, 1, 2));

        // The workspace holds no Wasim input: each step restores its template there.
        Run(TaskRepository.GetTaskDefinition(TaskRepository.FloatingAnalysisTask).CreateTask(), loadCase);

        var setup = File.ReadAllText(Path.Combine(loadCase.WorkingDirectory, "Wasim_setup.inp"));
        // The quoted SSG name and the depth 100 from the settings both appear in the setup input.
        Assert.Contains("'hull.ssg'", setup);
        Assert.Contains("100", setup);
        Assert.True(File.Exists(Path.Combine(loadCase.WorkingDirectory, "hull.ssg")));
        Assert.True(File.Exists(Path.Combine(project, WasimSolveTask.InputFileName)));
        // Every setting of the solve input is filled in or, for the coupled program not used and the absent wave
        // elevation file, commented out.
        var solve = File.ReadAllLines(Path.Combine(loadCase.WorkingDirectory, WasimSolveTask.InputFileName)).Where(l => !l.StartsWith('!')).ToList();
        Assert.DoesNotContain(solve, l => l.Contains('#') || !l.Contains('='));
        // The SIMA wave components are referenced one level up from the load-case folder, which is
        // the project folder where sima lies.
        Assert.Contains(solve, l => l.Contains("= '../sima/run1.wavecomponents'"));
        Assert.True(File.Exists(Path.Combine(loadCase.WorkingDirectory, "Wasim_solve.lis")));
        Assert.DoesNotContain('#', File.ReadAllText(Path.Combine(loadCase.WorkingDirectory, WasimStruTask.InputFileName)));
        Assert.Equal(["Wasim_Setup", "Wasim_Solve", "Wasim_Stru"], ProgramsRun(loadCase));
        // The model data is read from the record in the load-case folder.
        var model = XmlSerialization<WindResults>.Deserialize(Path.Combine(loadCase.WorkingDirectory, "ApplicationsUsed.xml")).AnalysisInformation.ModelData;
        Assert.Equal((2, 1, "2"), (model.NumberOfNodes, model.NumberOfElements, model.NumberOfWaveComponents));
    }, "WASIM");

    // The switches and workspace handed to the start past its licence check: the project settings and the combination
    // of LoadCase(), selected, whose chain runs in the folder DLC1-u_1.
    private int Start(SesamWindExtensionSetUp workspace, params string[] switches) => MELVENIX.Sesam.Wind.Manager.Program.Run(switches, workspace, project);

    /// <summary>
    /// Returns the model of a fresh LoadCase with its one combination selected, so ProjectSettings
    /// and the combination are the ones LoadCase sets up.
    /// </summary>
    private SesamWindExtensionSetUp Workspace()
    {
        var loadCase = LoadCase();
        loadCase.Combination.Selected = true;
        loadCase.Model.WaveWindCombination = [loadCase.Combination];
        return loadCase.Model;
    }

    /// <summary>
    /// Splits a tab-separated line, parses each value with the invariant culture and rounds it to
    /// six decimals. This lets exact values be compared after the unit and sign conversions.
    /// </summary>
    private static double[] Values(string line) => line.Split('\t').Select(v => Math.Round(double.Parse(v, CultureInfo.InvariantCulture), 6)).ToArray();

    [Fact]
    public void TheVtsSwitchConvertsTheCombinationsTimeSeriesToAnInterfaceFileInTheWorkspace()
    {
        var workspace = Workspace();
        // The combination names this time series file; its #TIMVAL row holds time 0.5 followed by
        // the six force and moment components 1 to 6.
        workspace.WaveWindCombination[0].WindInputFile = "turbine.tff";
        File.WriteAllLines(Path.Combine(project, "turbine.tff"), ["#DESCR, time, -- FX, -- FY, -- FZ, -- MX, -- MY, -- MZ", "#TIMVAL, 0.5, 1, 2, 3, 4, 5, 6"]);

        // Exit code 0 means the one selected combination was converted. The row comes out as 0.5,
        // -1, -2, 3, -4, -5, 6, with the time and the z components 3 and 6 unchanged.
        Assert.Equal(0, Start(workspace, "/VTSFlex5"));

        // In the model's axes the x and y components change sign.
        Assert.Equal([0.5, -1, -2, 3, -4, -5, 6], Values(File.ReadAllLines(Path.Combine(project, "turbine.interface")).Single()));
    }

    [Fact]
    public void TheBHawCSwitchConvertsTheCombinationsSeriesByItsChannelListAndACombinationWithoutOneFails()
    {
        var workspace = Workspace();
        // A second selected combination has no WindInputFile. Its failure makes the exit code 4,
        // while the first combination is still converted.
        workspace.WaveWindCombination = [workspace.WaveWindCombination[0], new() { Name = "DLC2", UniqueId = "u2", Selected = true }];
        workspace.WaveWindCombination[0].WindInputFile = "dlc.dat";
        // The channel list, stored next to the data file under the same base name, names the seven
        // columns by channel.
        File.WriteAllLines(Path.Combine(project, "dlc.sel"), ["1 Time t", "2 Ft_x e.1n2", "3 Ft_y e.1n2", "4 Ft_z e.1n2", "5 Mt_x e.1n2", "6 Mt_y e.1n2", "7 Mt_z e.1n2"]);
        // The data row 0.0 1 2 3 4 5 6 comes out as 0, 2000, 1000, -3000, 5000, 4000, -6000.
        File.WriteAllLines(Path.Combine(project, "dlc.dat"), ["0.0 1 2 3 4 5 6"]);

        Assert.Equal(4, Start(workspace, "/BHawC"));

        // kN to N, x and y swapped, z with the other sign.
        Assert.Equal([0, 2000, 1000, -3000, 5000, 4000, -6000], Values(File.ReadAllLines(Path.Combine(project, "dlc.interface")).Single()));
    }

    [Fact]
    public void AWorkspaceWithSplicesInputRunsGensodAndSpliceForTheStructuralAnalysis() => WithStandIns(() =>
    {
        var workspace = Workspace();
        // The structure model, the splice input and the soil input sit in the project, and the
        // structural analysis copies the inputs into the load-case folder, as checked below.
        File.WriteAllText(Path.Combine(project, "Jacket_T1.FEM"), Card("IDENT", 1, 1, 3) + Card("GNODE", 1, 1, 6, 123456) + Card("GCOORD", 1, 0, 0, 0));
        File.WriteAllText(Path.Combine(project, "splice.inp"), "pile-soil model\n");
        File.WriteAllText(Path.Combine(project, "gensod.inp"), "soil data\n");
        // What the wave loads step left in the load case's folder: loads at 0 ... 2 s, load cases 1 to 5.
        var folder = Directory.CreateDirectory(Path.Combine(project, "DLC1-u_1")).FullName;
        // These two files stand in for what the wave loads step would leave, and the solver reads
        // its loads from them.
        File.WriteAllLines(Path.Combine(folder, "Jacket_withWave_S1.FEM"), ["TILO    1.        0.        2.        0.       0.5        2.", "LCOM    1.        0.        2.        1.        1.        5."]);
        File.WriteAllText(Path.Combine(folder, "Jacket_withWave_L1.FEM"), "IEND\n");

        // Only /S is given, so the structural analysis runs on the wave loads already present.
        Assert.Equal(0, Start(workspace, "/S"));

        foreach (var file in new[] { "gensod.inp", "gensod_output/gensod.lis", "splice.inp", "SESTRA.INP", "Splice_output/Splice.lis" })
            Assert.True(File.Exists(Path.Combine(folder, file)), file);
        // Soil data first, then the pile-soil model, then the solver.
        Assert.Equal(["Gensod", "Splice", "Sestra"], XmlSerialization<WindResults>.Deserialize(Path.Combine(folder, "ApplicationsUsed.xml")).ApplicationsUsed.Select(a => a.Name));
    }, "SPLICE");

    [Fact]
    public void UnderUlsACombinationWhoseLoadFactorsDifferSolvesItsPermanentLoadsFirstAndTheirResultsAreMergedIn() => WithStandIns(() =>
    {
        var workspace = Workspace();
        // The environment factor 1.35 differs from gravity 1.1 and buoyancy 0.9, the case the test
        // name ties to a separate solve of the permanent loads.
        var combination = workspace.WaveWindCombination[0];
        (combination.LoadFactorEnvironment, combination.LoadFactorGravity, combination.LoadFactorBuoyancy, combination.SeaStateFileNumber) = (1.35, "1.1", "0.9", 1);
        (combination.WaveHeight, combination.ZeroCrossingPeriod, combination.WaveHeightEnabled, combination.WavePeriodEnabled) = ("3.5", "8.25", true, true);
        workspace.ProjectSettings.Depth = 30;
        File.WriteAllText(Path.Combine(project, "Jacket_T1.FEM"), Card("IDENT", 1, 1, 3) + Card("GNODE", 1, 1, 6, 123456) + Card("GCOORD", 1, 0, 0, 0));

        // /ULS together with the wave loads and the structural analysis of the one combination.
        Assert.Equal(0, Start(workspace, "/ULS", "/W", "/S"));

        // The buoyancy loads (the sea state's template restored with the option the permanent loads set) solved in
        // PermanentLoads, then the dynamic run, whose results take the permanent ones in.
        var folder = Path.Combine(project, "DLC1-u_1");
        // The permanent-load results lie under X_ in their own subfolder, and the dynamic results
        // under the new prefix in the load-case folder.
        Assert.True(File.Exists(Path.Combine(folder, StaticLoadCaseSestraTask.PermanentLoadsFolder, "X_R1.SIN")));
        Assert.True(File.Exists(Path.Combine(folder, "Jacket_withWave_new_R1.SIN")));
        // The merge of the two result files is recorded after the single solver entry.
        Assert.Equal(["Wajac", "Sestra", "SIN Merge"], XmlSerialization<WindResults>.Deserialize(Path.Combine(folder, "ApplicationsUsed.xml")).ApplicationsUsed.Select(a => a.Name));
    }, "WAJAC", "SESTRA");

    [Fact]
    public void ASeismicSeriesWithoutNodesIsWrittenOnEachSupportOfTheModel() => WithStandIns(() =>
    {
        var workspace = Workspace();
        (workspace.ProjectSettings.UseSameSeismicTypeForAllPrescribedNodes, workspace.ProjectSettings.SimulationLength, workspace.ProjectSettings.Depth) = (true, 1, 30);
        (workspace.WaveWindCombination[0].SeismicDisplacementInputFile, workspace.WaveWindCombination[0].SeaStateFileNumber) = ("quake.quakeDisp", 1);
        // Displacement 0.2 in the first component at 1 s, and zero at 0 s.
        File.WriteAllLines(Path.Combine(project, "quake.quakeDisp"), ["0.0 0 0 0 0 0 0", "1.0 0.2 0 0 0 0 0"]);
        // Four nodes, with BNBCD cards only on nodes 1 and 4: the supports that receive the
        // series.
        File.WriteAllText(Path.Combine(project, "Jacket_T1.FEM"), Card("IDENT", 1, 1, 3) + string.Concat(Enumerable.Range(1, 4).Select(n => Card("GNODE", n, n, 6, 123456) + Card("GCOORD", n, n, 0, 0)))
            + Card("BNBCD", 1, 6, 2, 2, 2, 2, 2, 2) + Card("BNBCD", 4, 6, 2, 2, 2, 2, 2, 2));

        Assert.Equal(0, Start(workspace, "/W", "/S"));

        // Each card's node is the first value of its second line.
        var lines = File.ReadAllLines(Path.Combine(project, "DLC1-u_1", MELVENIX.Sesam.Wind.InputCreator.Sestra.Seismic.SeismicDataGenerator.SeismicLoadsFileName));
        // Takes each line directly after a BNDISPL line and parses its first field.
        var nodes = lines.Where((_, i) => i > 0 && lines[i - 1].StartsWith("BNDISPL")).Select(l => double.Parse(l.Split(' ', StringSplitOptions.RemoveEmptyEntries)[0], CultureInfo.InvariantCulture));
        // Interpolated to the run's increment of 0.5 s over its 1 s: the cards at 0.5 s and 1 s (zero ones are left out).
        Assert.Equal([1.0, 1.0, 4.0, 4.0], nodes.Order());
    }, "WAJAC", "SESTRA");

    [Fact]
    public void AWorkspaceAskingForModalSuperpositionGetsTheSolverInputOfItsEigenvaluesAndDamping() => WithStandIns(() =>
    {
        var workspace = Workspace();
        // Twelve eigenvalues and Rayleigh factors of 0.05 and 0.002 for modal superposition.
        var settings = workspace.ProjectSettings;
        (settings.DoDynamicAnalysisModalSuperposition, settings.NumberOfEigenvaluesUsedForModalSuperPosition, settings.RayleighDampingMassMatrixFactor, settings.RayleighDampingStiffnessMatrixFactor) = (true, 12, 0.05, 0.002);
        File.WriteAllText(Path.Combine(project, "Jacket_T1.FEM"), Card("IDENT", 1, 1, 3) + Card("GNODE", 1, 1, 6, 123456) + Card("GCOORD", 1, 0, 0, 0));

        Assert.Equal(0, Start(workspace, "/S"));

        // The eigenvalues in a five-character field, the Rayleigh factors of the mass and stiffness matrices in two of ten.
        var input = File.ReadAllLines(Path.Combine(project, "DLC1-u_1", "SESTRA.INP"));
        Assert.Contains("EIGL    12", input);
        // 0.05 and 0.002, each with eight decimals, fill ten characters as 0.05000000 and
        // 0.00200000, written back to back.
        Assert.Contains("DYMA 0.050000000.00200000", input);
    }, "SESTRA");

    [Fact]
    public void TheAccumulationSwitchesWriteTheAccumulationInputOfTheReportTypeAndRunNoLoadCase()
    {
        var workspace = Workspace();
        // A floating structure type for the hotspot plate accumulation.
        workspace.ProjectSettings.StructureType = StructureType.Floating;
        var error = new StringWriter();
        // Standard error is swapped for a StringWriter and restored in finally. This lets the
        // accumulation message be read, and later tests still write to the real console.
        var console = Console.Error;
        Console.SetError(error);
        try
        {
            // Exit code 4 with only the accumulation switches given.
            Assert.Equal(4, Start(workspace, "/FlsResultAccumulationOnly", "/ReportFatigueHotspotPlate"));
        }
        finally
        {
            Console.SetError(console);
        }

        // Exactly one accumulation input file for the HotSpotPlate report is written in the
        // project, read back as input of LoadCaseDefinition entries.
        var input = JsonSerializer.Deserialize<ResultsAccumulationInput<LoadCaseDefinition>>(File.ReadAllText(Directory.GetFiles(project, "accumulation-input-HotSpotPlate-*.json").Single()));
        // Its single load case points at the hotspot results file in the combination's folder,
        // which the next line shows was never created.
        Assert.Equal(Path.Combine(project, "DLC1-u_1", "hotspotrun1F1.SIN"), input.LoadCases.Single().ResultsFilePath);
        Assert.False(Directory.Exists(Path.Combine(project, "DLC1-u_1")));
        // 052's FLS licence check is in force here (only a process that is the wind manager, whose start has checked
        // the wind licence, passes it): nothing is accumulated.
        Assert.Matches("^FLS accumulation: .*(licence|SCORE_FLSACCUMULATION)", error.ToString());
        // No results file is written after the refused check.
        Assert.Empty(Directory.GetFiles(project, "accumulation-results-*"));
    }
}
