using GALDALOR.Sesam.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Contexts;
using GALDALOR.Sesam.Wind.ExecutionModel.Tasks;
using MELVENIX.Sesam.Wind.Helpers.Core;
using MELVENIX.Sesam.Wind.InputCreator;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using SesamWindModel;
using Tests.Workflows;
using WindResults = SesamWindFatigueResults.SesamWindFatigueResults;

namespace Tests.Wind;

/// <summary>
/// The load-case steps of 123 run on 034's engine, as the wind manager runs them past its licence
/// check (the tests begin behind it): the analysis programs are the stand-ins, found through the
/// batch-node application packages.
/// </summary>
public class WindTaskChainTests : IDisposable
{
    private readonly string project = Directory.CreateTempSubdirectory("wind-chain").FullName;

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("AZ_BATCH_APP_PACKAGE_WASIM", null);
        Directory.Delete(project, true);
    }

    private SesamWindLoadcase LoadCase()
    {
        var folder = Directory.CreateDirectory(Path.Combine(project, "DLC1")).FullName;
        return new SesamWindLoadcase
        {
            Model = new SesamWindExtensionSetUp
            {
                ProjectSettings = new SesamWindExtensionSetUpProjectSettings
                {
                    StructureFile = "Jacket_T1.FEM", SimulationLength = 20, TimeStep = 0.5, TimeIncrement = 0.5, OutputPostProcessingTimeIncrement = 0.5,
                },
            },
            Combination = new SesamWindExtensionSetUpWaveWindCombination { Name = "DLC1", UniqueId = "u1", OffsetTime = 10 },
            ProjectDirectory = project,
            InitialWorkingDirectory = folder,
            WorkingDirectory = folder,
            StructureFilePath = Path.Combine(project, "Jacket_T1.FEM"),
            RunFloatingWasimSnapshots = true,
        };
    }

    private static void Run(IExecutableTask task, SesamWindLoadcase loadCase) => task.Execute(new Scope(task, loadCase), loadCase);

    [Fact]
    public void TheSnapshotsStepWritesItsInputRunsWasimAndRecordsTheRun()
    {
        Environment.SetEnvironmentVariable("AZ_BATCH_APP_PACKAGE_WASIM", Path.Combine(AnalysisProgramCommandTests.StandIns, "bin"));
        var loadCase = LoadCase();
        WasimInputFile.CopyTemplateWasimInpToFolder(project, "Wasim_snapshots.inp");

        Run(new WasimSnapshotsTask(), loadCase);

        var input = File.ReadAllText(Path.Combine(loadCase.WorkingDirectory, "Wasim_snapshots.inp"));
        Assert.Contains("Wasim_solve.inp", input);
        Assert.Contains("Wasim_snap", input);
        Assert.Contains("/input=Wasim_snapshots", File.ReadAllText(Path.Combine(loadCase.WorkingDirectory, "Wasim_snapshots.lis")));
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
        loadCase.Combination = null;

        Assert.ThrowsAny<Exception>(() => Run(new WasimSnapshotsTask(), loadCase));
        Assert.Empty(Directory.GetFiles(loadCase.WorkingDirectory));
    }

    [Fact]
    public void CleanUpDeletesTheFilesOfItsPatternsAndKeepsTheExcludedOnes()
    {
        var loadCase = LoadCase();
        foreach (var name in new[] { "WAJAC.LIS", "SESTRA.LIS", "Jacket_R1.SIN", "keep.LIS" })
            File.WriteAllText(Path.Combine(loadCase.WorkingDirectory, name), "");
        loadCase.CleanUpData = new CleanUpData
        {
            CleanUpSpecifications = [new DeleteSpecification { DeletePatterns = ["*.LIS"], ExcludePatterns = ["keep.LIS"] }],
        };

        Run(new CleanUpTask(), loadCase);

        Assert.Equal(new[] { "Jacket_R1.SIN", "keep.LIS" }, Directory.GetFiles(loadCase.WorkingDirectory).Select(Path.GetFileName).Order());
    }

    [Fact]
    public void TheWaveLoadsStepFillsTheSeaStateTemplateWithTheCombinationsWavesAndRunsWajac()
    {
        Environment.SetEnvironmentVariable("AZ_BATCH_APP_PACKAGE_WAJAC", Path.Combine(AnalysisProgramCommandTests.StandIns, "bin"));
        try
        {
            var loadCase = LoadCase();
            loadCase.UseMultipleLoadsFiles = true;
            loadCase.Combination.SeaStateFileNumber = 1;
            (loadCase.Combination.WaveHeight, loadCase.Combination.ZeroCrossingPeriod, loadCase.Combination.Gamma) = ("3.5", "8.25", "3.3");
            (loadCase.Combination.WaveHeightEnabled, loadCase.Combination.WavePeriodEnabled, loadCase.Combination.PeakShapeEnabled) = (true, true, true);
            (loadCase.Combination.SpectrumEnabled, loadCase.Combination.WaveSpectrum) = (true, 2);
            loadCase.Model.ProjectSettings.Depth = 30;
            File.WriteAllText(loadCase.StructureFilePath, "IDENT     1.00000000E+00  1.00000000E+00  3.00000000E+00  0.00000000E+00\n");
            WajacInputFile.CopyTemplateWajacInpToFolder(project, "WAJAC_1.INP");

            Run(new WajacTask(), loadCase);

            var input = File.ReadAllText(Path.Combine(loadCase.WorkingDirectory, "WAJAC.INP"));
            Assert.Contains("Jacket_", input);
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
            Assert.Contains("RNAM X_ NORSAM", input);
            Assert.Contains("/input=SESTRA.INP", File.ReadAllText(Path.Combine(loadCase.WorkingDirectory, "SESTRA.LIS")));
            Assert.Equal("Sestra", Assert.Single(XmlSerialization<WindResults>.Deserialize(Path.Combine(loadCase.WorkingDirectory, "ApplicationsUsed.xml")).ApplicationsUsed).Name);
        }
        finally
        {
            Environment.SetEnvironmentVariable("AZ_BATCH_APP_PACKAGE_SESTRA", null);
        }
    }
}
