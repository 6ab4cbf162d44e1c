/*
 * Maps the workspace setup file onto partial classes for XmlSerializer: the root holds project
 * settings, general options and a repeated list of wave-wind combinations. The root's visibility
 * methods scan the combinations and show a column when at least one combination uses it; with a
 * null combination array each returns false. The project settings pick the SesamCore or the
 * framework count of extra post-processing journals by the code-check flag. Each combination tells
 * whether it is given as a result file rather than analysed from its loads.
 */
using System.Xml.Serialization;

namespace SesamWindModel;

// The workspace setup file (root <SesamWindExtensionSetUp>), in the form the schema's generated classes
// take: one class per element, named after its path. Only the members the program reads and writes.

[XmlRoot("SesamWindExtensionSetUp", Namespace = "", IsNullable = false)]
public partial class SesamWindExtensionSetUp
{
    public SesamWindExtensionSetUpProjectSettings ProjectSettings { get; set; }

    public SesamWindExtensionSetUpGeneral General { get; set; }

    /// <summary>
    /// XmlElement without a wrapper: each combination is its own WaveWindCombination element
    /// directly under the root, and the array follows their order in the file.
    /// </summary>
    [XmlElement("WaveWindCombination")]
    public SesamWindExtensionSetUpWaveWindCombination[] WaveWindCombination { get; set; }

    // Which columns the load-case tables and reports show: a column is shown when a combination uses it.

    private bool Any(Func<SesamWindExtensionSetUpWaveWindCombination, bool> uses) => WaveWindCombination?.Any(uses) ?? false;

    public bool FixedDirectResultsCommonVisible() => Any(c => c.HasDirectResultInputFile());

    /// <summary>
    /// Complement of the check above, so with a mix of result-file and analysed combinations both
    /// methods return true.
    /// </summary>
    public bool FixedSequentialCommonVisible() => Any(c => c.HasNoDirectResultInputFile());

    /// <summary>
    /// The three flags are text and match only the exact lowercase "true"; for instance "True" or
    /// "1" leaves the column hidden.
    /// </summary>
    public bool FixedSequentialConstrainedVisible()
        => Any(c => new[] { c.ConstrainedWaveTimeEnabled, c.ConstrainedWaveHeightEnabled, c.ConstrainedWavePeriodEnabled }.Contains("true"));

    public bool DepthVisible() => Any(c => c.WaterDepthDifference != 0);

    public bool FixedOccProbVisible() => Any(c => c.NumberofOccurrences != 0);

    /// <summary>
    /// A combination whose file lacks LoadFactorEnvironment deserializes it as 0, which differs
    /// from 1 and so shows the column.
    /// </summary>
    public bool FixedFEnvVisible() => Any(c => c.LoadFactorEnvironment != 1);

    /// <summary>
    /// Checks every gravity and buoyancy factor, including a second-run value: "1;0.9" gives 1 and
    /// 0.9, and the 0.9 shows the column.
    /// </summary>
    public bool FixedFGravBuoVisible()
        => Any(c => ModelFileAccess.GetListOfEntriesAsDouble(c.LoadFactorGravity, 1).Concat(ModelFileAccess.GetListOfEntriesAsDouble(c.LoadFactorBuoyancy, 1)).Any(f => f != 1));

    /// <summary>
    /// Zero or negative lengths mean the combination uses the project's simulation length, as
    /// GetSimulationLength does, so only positive values count.
    /// </summary>
    public bool SimulationLengthPerLoadCaseVisible() => Any(c => c.SeastatsSimulationLength > 0);

    /// <summary>
    /// A non-empty wind input file path is what shows the interface-loads column.
    /// </summary>
    public bool InterfaceLoadsFilesVisible() => Any(c => !string.IsNullOrEmpty(c.WindInputFile));

    public bool InterfaceDisplacementFilesVisible() => Any(c => !string.IsNullOrEmpty(c.InterfaceDisplacementFile));

    public bool SeismicAccelerationFilesVisible() => Any(c => !string.IsNullOrEmpty(c.SeismicAccelerationInputFile));

    public bool SeismicDisplacementFilesVisible() => Any(c => !string.IsNullOrEmpty(c.SeismicDisplacementInputFile));
}

public partial class SesamWindExtensionSetUpProjectSettings
{
    /// <summary>
    /// Defaults to NotSet, the enum's zero value, when the file has no WorkspaceType element.
    /// </summary>
    public WorkspaceType WorkspaceType { get; set; }
    public string StructureFile { get; set; }
    public string WasimSsgFile { get; set; }
    public bool CodeCheckWithSesamCore { get; set; }
    public bool DisplacementControlledAnalysis { get; set; }
    public bool ForceControlledAnalysis { get; set; }
    public bool DoDynamicAnalysisModalSuperposition { get; set; }
    public bool UseDifferentSeismicTypePerPrescribedNode { get; set; }
    public bool UseSameSeismicTypeForAllPrescribedNodes { get; set; }
    public bool UseSeismicApplicationPerZLevel { get; set; }
    public bool SesamCoreRunHotSpotCheck { get; set; }
    public bool SesamCoreRunScreeningCheck { get; set; }
    public string SesamCoreHotSpotModelFile { get; set; }
    public string SesamCoreScreeningModelFile { get; set; }
    public int NumberOfAdditionalFrameworkFiles { get; set; }
    public int NumberOfAdditionalSesamCoreFiles { get; set; }
    public SesamWindExtensionSetUpProjectSettingsResponseReconstruction ResponseReconstruction { get; set; }

    /// <summary>
    /// The numbered post-processing journals beside the base one, of the program that does the code check.
    /// </summary>
    public int GetNumberOfAdditionalPostProcessingFiles()
        => CodeCheckWithSesamCore ? NumberOfAdditionalSesamCoreFiles : NumberOfAdditionalFrameworkFiles;
}

public partial class SesamWindExtensionSetUpProjectSettingsResponseReconstruction
{
    public string PrecomputeSubFolderPath { get; set; }
    public bool ExplicitWasimLoadingConditions { get; set; }
    public bool IncludeMorisonLoads { get; set; }
}

public partial class SesamWindExtensionSetUpGeneral
{
    public bool ShallAddInterfaceLoads { get; set; }
    public bool ShallRunResponseReconstruction { get; set; }
}

public partial class SesamWindExtensionSetUpWaveWindCombination
{
    public string Name { get; set; }
    /// <summary>
    /// Filled with a new GUID by CheckAndUpdateSomeDlcVariables when null or empty.
    /// </summary>
    public string UniqueId { get; set; }
    public bool Selected { get; set; }
    /// <summary>
    /// Created, the enum's zero value, when the element is absent; the file holds the state as its
    /// member name.
    /// </summary>
    public AnalysisState AnalysisState { get; set; }
    public int SeaStateFileNumber { get; set; }
    public string WindInputFile { get; set; }
    public string InterfaceDisplacementFile { get; set; }
    public string ResultInputFile { get; set; }
    public string SeismicAccelerationInputFile { get; set; }
    public string SeismicDisplacementInputFile { get; set; }
    public double LoadFactorEnvironment { get; set; }
    /// <summary>
    /// Kept as text because it can hold two semicolon-separated factors;
    /// CheckAndUpdateSomeDlcVariables sets it to "1" when blank.
    /// </summary>
    public string LoadFactorGravity { get; set; }
    public string LoadFactorBuoyancy { get; set; }
    public int CurrentId { get; set; }
    public string CurrentIdEnabled { get; set; }
    public double MainWaveDirection { get; set; }
    public double MainWaveDirection2 { get; set; }
    public string WaveHeight { get; set; }
    public string WaveHeight2 { get; set; }
    public bool WaveHeightEnabled { get; set; }
    public bool WaveHeight2Enabled { get; set; }
    public string ZeroCrossingPeriod { get; set; }
    public string ZeroCrossingPeriod2 { get; set; }
    public bool WavePeriodEnabled { get; set; }
    public bool WavePeriod2Enabled { get; set; }
    public string Gamma { get; set; }
    public string Gamma2 { get; set; }
    public bool PeakShapeEnabled { get; set; }
    public bool PeakShape2Enabled { get; set; }
    public int WaveSpectrum { get; set; }
    public int WaveSpectrum2 { get; set; }
    public bool SpectrumEnabled { get; set; }
    public bool Spectrum2Enabled { get; set; }
    public bool SpectrumUserDefinedInFile { get; set; }
    public bool Spectrum2UserDefinedInFile { get; set; }
    public double WaveSeed { get; set; }
    public double WaveSeed2 { get; set; }
    public bool SeedEnabled { get; set; }
    public bool Seed2Enabled { get; set; }
    public double WavePeakHeight { get; set; }
    public double WavePeakPeriod { get; set; }
    public double WavePeakTime { get; set; }
    /// <summary>
    /// Read as text like the other constrained-wave flags and tested against "true" by
    /// FixedSequentialConstrainedVisible.
    /// </summary>
    public string ConstrainedWaveHeightEnabled { get; set; }
    public string ConstrainedWavePeriodEnabled { get; set; }
    public string ConstrainedWaveTimeEnabled { get; set; }
    public string SeaStateDescription { get; set; }
    public double WindSpeed { get; set; }
    public double WindDirection { get; set; }
    public double YawError { get; set; }
    public double WaterDepthDifference { get; set; }
    public double NumberofOccurrences { get; set; }
    /// <summary>
    /// Values above zero replace the project's SimulationLength in GetSimulationLength and make
    /// SimulationLengthPerLoadCaseVisible true.
    /// </summary>
    public double SeastatsSimulationLength { get; set; }
    public double FatigueStopTime { get; set; }
    public double OffsetTime { get; set; }
    public double WindDataRotation { get; set; }
    public double InterfaceDisplacementRotation { get; set; }
    public bool MainWaveDirectionEnabled { get; set; }
    public bool MainWaveDirection2Enabled { get; set; }
    public string Spectrum2TextColor { get; set; }
    public string JobStatus { get; set; }
    public double Progress { get; set; }

    /// <summary>
    /// A load case given as results (a SIN or interface file) rather than analysed from its loads.
    /// </summary>
    public bool HasDirectResultInputFile() => !string.IsNullOrEmpty(ResultInputFile);

    /// <summary>
    /// Exact opposite of HasDirectResultInputFile: a null or empty ResultInputFile counts as no
    /// file.
    /// </summary>
    public bool HasNoDirectResultInputFile() => !HasDirectResultInputFile();
}
