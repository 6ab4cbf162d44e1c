/*
 * Writes the input files of the analysis programs from the shipped templates and checks how the
 * input creators refuse bad content. It then round-trips a workspace setup file. Most tests copy
 * or fill a template in a temporary project folder and inspect the file on disk, looking either
 * for #NAME# placeholders left unfilled or for the message a check returns. The workspace tests
 * serialize a setup model, test the file with IsWorkspaceFile and read it back.
 */
using MELVENIX.Sesam.Wind.InputCreator;
using MELVENIX.Sesam.Wind.InputCreator.Sestra.InputFile;
using SesamWindModel;

namespace Tests.Wind;

/// <summary>
/// The wind back end: the input files of the analysis programs for one load case, from the
/// templates that ship with the program, and the checks that refuse a bad one.
/// </summary>
public class InputCreatorTests : IDisposable
{
    private readonly string project = Directory.CreateTempSubdirectory("wind-input").FullName;

    public void Dispose() => Directory.Delete(project, true);

    /// <summary>
    /// Each wave value is given together with its Enabled flag set to true.
    /// </summary>
    private static SesamWindExtensionSetUpWaveWindCombination Combination() => new()
    {
        Name = "DLC1",
        UniqueId = "u1",
        WaveHeight = "2.5",
        ZeroCrossingPeriod = "6",
        Gamma = "3.3",
        WaveHeightEnabled = true,
        WavePeriodEnabled = true,
        PeakShapeEnabled = true,
        WaveSpectrum = 2,
        SpectrumEnabled = true,
        MainWaveDirection = 30,
        WaveSeed = 11,
        SeedEnabled = true,
    };

    private static void AssertEveryTagFilled(string file)
    {
        Assert.True(File.Exists(file), file);
        // A template placeholder has the form #NAME#: a run of characters with no spaces or hashes
        // between two hash signs. Any placeholder left in the written file means a tag was not
        // filled.
        Assert.DoesNotMatch("#[^#\\s]*#", File.ReadAllText(file));
    }

    [Fact]
    public void TheInputFilesOfALoadCaseAreWrittenFromTheTemplates()
    {
        // The load-case folder is passed with a trailing directory separator.
        var loadCaseFolder = Directory.CreateDirectory(Path.Combine(project, "DLC1-u1")).FullName + Path.DirectorySeparatorChar;

        var wajac = new WajacInputFile(project, "WAJAC1.INP");
        // CreateInputFile returns false on failure, so asserting true checks that the write
        // succeeded. The written path is then read back from InputFilePath.
        Assert.True(wajac.CreateInputFile(Path.Combine(project, "WAJAC.INP"), "Jacket_", "Jacket_withWave_", Combination(), 1, 600,
            3, 0.1, 30, 2, new[] { 2.5 }, new[] { 0.0 }, new[] { 6.0 }, new[] { 0.0 }, 0.07, 0.09, new[] { 3.3 }, new[] { 0.0 }, false));
        AssertEveryTagFilled(wajac.InputFilePath);

        // The path of the written input is taken from GetFileWithFullPath rather than assumed.
        var sestra = new SestraInputFile(project, loadCaseFolder, "SESTRA_STATIC.INP");
        Assert.True(sestra.CreateInputFile("Jacket_", "Jacket_withWave_new_", SestraInputFile.AnalysisTypes.SingleSuperElement,
            false, 0.1, false, 10, 0, 0, 0, MELVENIX.Sesam.Wind.Common.SuperelementFormatType.None));
        AssertEveryTagFilled(sestra.GetFileWithFullPath());

        FrameworkInputFile.CopyTemplateFrameworkJnlToFolder(project, "Framework_const.jnl");
        // The unchanged shipped journal passes the content check; if it fails, the assertion shows
        // the returned message.
        Assert.True(FrameworkInputFile.IsInputFileContentOk(Path.Combine(project, "Framework_const.jnl"), out var message), message);

        WasimInputFile.CopyTemplateWasimInpToFolder(project, "Wasim_setup.inp");
        // The setup template is copied into the project, while the filled file is read from the
        // load-case folder below.
        new WasimInputFile(project, loadCaseFolder, "Wasim_setup.inp").CreateSetupInputFile("a.SSG", "a.JOU", 9.81, 30);
        AssertEveryTagFilled(Path.Combine(loadCaseFolder, "Wasim_setup.inp"));
    }

    [Fact]
    public void ASestraInputFileThatCannotBeWrittenIsReportedAsFailed()
    {
        // A folder already holds the input file's name, so the file cannot be written.
        Directory.CreateDirectory(Path.Combine(project, "SESTRA_STATIC.INP"));

        // A failed write comes back as false, not as an exception.
        Assert.False(new SestraInputFile(project, project, "SESTRA_STATIC.INP").CreateInputFile("Jacket_", "Jacket_withWave_new_",
            SestraInputFile.AnalysisTypes.SingleSuperElement, false, 0.1, false, 10, 0, 0, 0, MELVENIX.Sesam.Wind.Common.SuperelementFormatType.None));
    }

    [Fact]
    public void AZipArchiveUnderAnotherExtensionIsRenamedToZipOnDiskAndInItsCombination()
    {
        // A real zip archive with one entry, stored under the name loads.dat.
        using (var zip = System.IO.Compression.ZipFile.Open(Path.Combine(project, "loads.dat"), System.IO.Compression.ZipArchiveMode.Create))
            zip.CreateEntry("loads.interface");
        var combination = new SesamWindExtensionSetUpWaveWindCombination { Selected = true, WindInputFile = "loads.dat" };

        // The combination object itself is updated, so the new name is read back from it, and that
        // file must exist in the project folder.
        InterfaceLoadFile.CopyAndRenameFiles(project, new List<SesamWindExtensionSetUpWaveWindCombination> { combination }, false);

        Assert.Equal("loads.zip", combination.WindInputFile);
        Assert.True(File.Exists(Path.Combine(project, combination.WindInputFile)));
    }

    [Fact]
    public void AFrameworkJournalSelectingLoadCasesBeforeTheFactoredCombinationsIsRefused()
    {
        var journal = Path.Combine(project, "Framework_const.jnl");
        // The select line comes before the #FactoredResultCombinations# placeholder, which is the
        // order the check refuses. The message names the offending command.
        File.WriteAllLines(journal, new[] { "SELECT LOAD-CASE #LCSTART# TO #LCEND#", "#FactoredResultCombinations#", "RUN" });

        Assert.False(FrameworkInputFile.IsInputFileContentOk(journal, out var message));
        Assert.Contains("SELECT LOAD-CASE", message);
    }

    [Fact]
    public void TwoWaveHeightsForASinglePeakWajacTemplateAreRefused()
    {
        var content = WajacInputFile.GetWajacInpTemplateFileContent();

        // Two wave heights are given against one period and one peak factor, using the shipped
        // template content. The check throws WindDataException instead of returning a result.
        Assert.Throws<MELVENIX.Sesam.Wind.Common.WindDataException>(() => WajacInputFileChecks.CheckIrregularWaveContent(
            content, new[] { 2.5, 1.0 }, true, new[] { 6.0 }, true, new[] { 3.3 }, true, 2));
    }

    [Fact]
    public void ReplacingThePrefixInAFileThatIsNoSpliceInputFileLeavesTheFileAsItWas()
    {
        var file = Path.Combine(project, "Sestra.inp");
        File.WriteAllLines(file, new[] { " NAME AND FORMAT OF MATRIX INTERFACE FILE", " Jacket_" });

        // The file has the matrix-interface header and a Jacket_ line but is no splice input file,
        // so the replacement must write nothing back.
        SpliceInputFile.ReplacePrefixInSpliceInputFile(file, "Jacket_new_");

        Assert.Equal(new[] { " NAME AND FORMAT OF MATRIX INTERFACE FILE", " Jacket_" }, File.ReadAllLines(file));
    }

    [Fact]
    public void ASpliceInputFileWhoseLoadVectorsCannotBeRewrittenIsKeptAndTheFailureThrown()
    {
        var file = Path.Combine(project, "splice.inp");
        File.WriteAllLines(file, new[] { "         1 NUMVEC    NUMBER OF LOAD VECTORS TO BE ANALYZED" });
        // A folder already holds the intermediate file's name, so the updated file cannot be written.
        Directory.CreateDirectory(SpliceInputFile.GetIntermediateFileName(file));

        // The rewrite goes through the intermediate file. When that write fails, the exception
        // reaches the caller and the original file still holds its single NUMVEC line with 1
        // vector.
        Assert.Throws<UnauthorizedAccessException>(() => SpliceInputFile.UpdateNumberOfLoadVectorsSpliceInp(file, 3));
        Assert.Equal(new[] { "         1 NUMVEC    NUMBER OF LOAD VECTORS TO BE ANALYZED" }, File.ReadAllLines(file));
    }

    /// <summary>
    /// No FEM file exists at the given path, and this is reported as FileNotFoundException rather
    /// than as an empty output.
    /// </summary>
    [Fact]
    public void RemovingTheBsellCardsOfAMissingFemFileThrows()
        => Assert.Throws<FileNotFoundException>(() => UpdateT1Fem.RemoveAllBSellCards(Path.Combine(project, "Jacket_T1.FEM"), Path.Combine(project, "out.FEM")));

    [Fact]
    public void ThePrecomputedHydroNodesAndHydroLinesFilesAreTheUnitNodalAndUnitLineFiles()
    {
        var precompute = Directory.CreateDirectory(Path.Combine(project, "precompute")).FullName;
        // All nine unit response files of run R1 are written empty into the precompute folder,
        // with the structure file's Jacket_ prefix, beside an empty JSON database.
        foreach (var name in new[] { "DiR1", "RaTxR1", "RaTyR1", "RaTzR1", "RaRxR1", "RaRyR1", "RaRzR1", "UnitLineR1", "UnitNodalR1" })
            File.WriteAllText(Path.Combine(precompute, $"Jacket_{name}.SIN"), "");
        File.WriteAllText(Path.Combine(precompute, "ResponseDatabase.json"), "{}");
        var model = new SesamWindExtensionSetUp
        {
            ProjectSettings = new SesamWindExtensionSetUpProjectSettings { StructureFile = "Jacket_T1.FEM", ResponseReconstruction = new() { PrecomputeSubFolderPath = "precompute" } },
            General = new SesamWindExtensionSetUpGeneral { ShallRunResponseReconstruction = true },
        };

        // The precompute folder is given as a relative path in the settings and is found under the
        // project directory passed here.
        var files = MELVENIX.Sesam.Wind.Helpers.File.PrecomputeFiles.GetPrecomputedUnitResponseFilesAndMessages(model, project, string.Empty);

        Assert.Equal("", files.validationMessage);
        // Of the nine files, the UnitNodal one is chosen as the nodes file and the UnitLine one as
        // the lines file.
        Assert.Equal(("Jacket_UnitNodalR1.SIN", "Jacket_UnitLineR1.SIN"), (Path.GetFileName(files.SynthHydroNodesFile), Path.GetFileName(files.SynthHydroLinesFile)));
    }

    [Fact]
    public void WaveValuesWrittenWithADecimalCommaAreReadAsDecimals()
        => Assert.Equal(new[] { 2.5, 1.75 }, MELVENIX.Sesam.Wind.Helpers.String.StringToDouble.Convert("2,5;1,75"));
}

/// <summary>
/// The workspace setup file the start reads: saved and read back through 127's ModelFile.
/// </summary>
public class WorkspaceFileTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("wind-workspace").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    [Fact]
    public void AWorkspaceReadBackScalesCombinationsWithoutAnEnvironmentFactorByOne()
    {
        var file = Path.Combine(folder, "ws.xml");
        var saved = new SesamWindExtensionSetUp
        {
            ProjectSettings = new SesamWindExtensionSetUpProjectSettings { StructureFile = "Jacket_T1.FEM" },
            WaveWindCombination = new[] { new SesamWindExtensionSetUpWaveWindCombination { Name = "DLC1", UniqueId = "u1", Selected = true } },
        };

        // SerializeSetupFile returns a tuple whose success flag is checked, and the written file
        // must then pass IsWorkspaceFile.
        Assert.True(MELVENIX.Sesam.Wind.Helpers.Model.ModelFile.SerializeSetupFile(file, saved).success);
        Assert.True(MELVENIX.Sesam.Wind.Helpers.File.XmlFile.IsWorkspaceFile(file));
        var (read, _) = MELVENIX.Sesam.Wind.Helpers.Model.ModelFile.DeserializeSetupFile(file);

        var combination = Assert.Single(read.WaveWindCombination);
        Assert.Equal("DLC1", combination.Name);
        // The saved combination set no LoadFactorEnvironment, yet the read one holds 1.0. General
        // was left null when saved and is not null after reading.
        Assert.Equal(1.0, combination.LoadFactorEnvironment);
        Assert.NotNull(read.General);
    }

    [Fact]
    public void AWorkspaceWithoutProjectSettingsIsNoWorkspace()
    {
        var file = Path.Combine(folder, "ws.xml");
        // The file has combinations but no ProjectSettings element. IsWorkspaceFile rejects it,
        // and DeserializeSetupFile returns a null setUp instead of throwing.
        File.WriteAllText(file, "<SesamWindExtensionSetUp><WaveWindCombination><Name>DLC1</Name></WaveWindCombination></SesamWindExtensionSetUp>");

        Assert.False(MELVENIX.Sesam.Wind.Helpers.File.XmlFile.IsWorkspaceFile(file));
        Assert.Null(MELVENIX.Sesam.Wind.Helpers.Model.ModelFile.DeserializeSetupFile(file).setUp);
    }
}
