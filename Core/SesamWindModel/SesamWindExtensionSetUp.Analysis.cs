/*
 * Extends the partial setup classes with the project, response-reconstruction, general and
 * combination members that the load-case task chain reads, plus accessors for the gravity and
 * buoyancy load factors. Those accessors keep the factors as the semicolon-separated text of the
 * file and parse it anew on each call through ModelFileAccess.GetListOfEntriesAsDouble, asking for
 * at least one value with 1 as the fill.
 */
using MELVENIX.Sesam.Wind.Common;

namespace SesamWindModel;

// The members of the workspace setup file that the load-case task chain (123) reads.

public partial class SesamWindExtensionSetUp
{
    /// <summary>The version of the program that saved the workspace.</summary>
    public string Version { get; set; }
}

public partial class SesamWindExtensionSetUpProjectSettings
{
    /// <summary>
    /// The file's FloatingOWT text deserializes to StructureType.Floating, which
    /// FloatingOwtStructureType tests for.
    /// </summary>
    public StructureType StructureType { get; set; }
    public WorkflowType WorkflowType { get; set; }
    public CoupledAnalysisType CoupledAnalysisType { get; set; }
    public BuoyancyAndMarineGrowthType BuoyancyAndMarineGrowth { get; set; }
    public double SimulationLength { get; set; }
    public double TimeStep { get; set; }
    public double TimeIncrement { get; set; }
    public double OutputPostProcessingTimeIncrement { get; set; }
    public double Depth { get; set; }
    /// <summary>
    /// Stays at 9.80665 (standard gravity, m/s²) when the file has no Gravity element, since
    /// XmlSerializer only sets the members it finds.
    /// </summary>
    public double Gravity { get; set; } = 9.80665;
    public bool IncludeSelfWeight { get; set; }
    public bool UseWindMultipleLoadPoints { get; set; }
    public string WindForceNodeCoordinates { get; set; }
    public int NumberOfEigenvaluesUsedForModalSuperPosition { get; set; }
    public double RayleighDampingMassMatrixFactor { get; set; }
    public double RayleighDampingStiffnessMatrixFactor { get; set; }
    public bool SaveDisplacementsToFile { get; set; }
    public string SesamCoreCapacityModelFile { get; set; }
    /// <summary>
    /// A separate element from the member of the same name under ResponseReconstruction; each is
    /// read on its own.
    /// </summary>
    public bool WasimSolveSimaUseWaveElevationFile { get; set; }
    public bool IncludeRampUpTime { get; set; }
    public double RampUpTime { get; set; }
    public int RampUpType { get; set; }
}

public partial class SesamWindExtensionSetUpProjectSettingsResponseReconstruction
{
    public string PrecomputeInputFolderPath { get; set; }
    public string NodeList { get; set; }
    public string MorisonList { get; set; }
    public bool WasimSolveSimaUseWaveElevationFile { get; set; }
    public bool WasimSolveSimaUseWaveComponentsElevationFile { get; set; }
}

public partial class SesamWindExtensionSetUpGeneral
{
    public bool ShallRunInCloud { get; set; }
    public bool ShallRunPrecomputeUnitResponse { get; set; }
    /// <summary>
    /// Starts at 1, so a file without the element reads as 1 rather than 0.
    /// </summary>
    public int NumberOfParallelTasks { get; set; } = 1;
}

public partial class SesamWindExtensionSetUpWaveWindCombination
{
    public string BladedOutputFilesFolder { get; set; }
    public string BladedOutputFilesName { get; set; }
    public string SimaOutputFilesFolder { get; set; }
    public string SimaOutputFilesName { get; set; }

    // The gravity and buoyancy factors: the first for the run, the last for a second permanent-load run.
    public double GetFirstfGrav() => ModelFileAccess.GetListOfEntriesAsDouble(LoadFactorGravity, 1).First();
    /// <summary>
    /// Last differs from ModelFileAccess.GetGravityForThisRun for three or more values: for
    /// "1.1;0.9;0.8" Last gives 0.8, while the second-run method gives 0.9; with a single value
    /// First and Last agree.
    /// </summary>
    public double GetLastfGrav() => ModelFileAccess.GetListOfEntriesAsDouble(LoadFactorGravity, 1).Last();
    public double GetFirstfBuo() => ModelFileAccess.GetListOfEntriesAsDouble(LoadFactorBuoyancy, 1).First();
    public double GetLastfBuo() => ModelFileAccess.GetListOfEntriesAsDouble(LoadFactorBuoyancy, 1).Last();
}

public partial class SesamWindExtensionSetUpProjectSettings
{
    /// <summary>The shortest wave period Wajac keeps in an irregular sea (TCUT).</summary>
    public double SmallestWavePeriod { get; set; }
    /// <summary>How far the structure reaches below the mudline.</summary>
    public double HeightOfStructureBelowMudLine { get; set; }
}
