using System.IO;
using GALDALOR.Sesam.Commons.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Contexts;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.File;
using SesamWindModel;

namespace GALDALOR.Sesam.Wind.ExecutionModel
{
    /// <summary>
    /// The execution context of one wave-wind combination (load case): the workspace model, the
    /// combination, its folders and files, which steps of its task chain run, and the data each
    /// step hands on to the next.
    /// </summary>
    public class SesamWindLoadcase : SesamExecutableContext
    {
        public SesamWindExtensionSetUp Model { get; set; }

        public SesamWindExtensionSetUpWaveWindCombination Combination { get; set; }

        /// <summary>The workspace (project) folder; file names in the model are under it.</summary>
        public string ProjectDirectory { get; set; }

        /// <summary>The load case's own folder, where its chain starts; tasks may move WorkingDirectory to sub folders.</summary>
        public string InitialWorkingDirectory { get; set; }

        /// <summary>The structure model (T&lt;n&gt;.FEM) the load case analyses.</summary>
        public string StructureFilePath { get; set; }

        public string StructureFileName => Path.GetFileName(StructureFilePath);

        /// <summary>For a cloud run: the load case's folder on the client, its folder in the user's blob container, the permanent-loads folder and the post-processing folders on the worker.</summary>
        public string ClientWorkingDirectory { get; set; }
        public string WorkingDirectoryBlob { get; set; }
        public string StaticLoadCaseWorkingDirectory { get; set; }
        public List<string> FrameworkWorkingDirectories { get; set; }

        /// <summary>The analysis (submission) the load case's fatigue results belong to.</summary>
        public string FatigueAnalysisId { get; set; }

        /// <summary>Keep the input files in the load case's folder after the run.</summary>
        public bool KeepLocalFiles { get; set; }

        /// <summary>The Wajac input file of the sea state (numbered per sea state).</summary>
        public string WajacInpAppendixFile { get; set; } = "WAJAC.INP";

        public string StructureFileNameInWorkingFolderFullPath => Path.Combine(WorkingDirectory, StructureFileName);

        /// <summary>The structure file prefix the result files of the load case are named after.</summary>
        public string RootPrefix => FileNames.GetStructureFilePrefix(StructureFileName);

        public string UniqueId => Combination?.UniqueId;

        /// <summary>The loads file the solver reads, set by the load-generating steps.</summary>
        public string SestraInputFile { get; set; }

        public string FrameworkJournalFile { get; set; }

        public List<string> FrameworkReferredJournalFiles { get; set; }

        public SuperelementFormatType ConvertFormat { get; set; } = SuperelementFormatType.None;

        public bool UpdateBnbcdForSuperElement { get; set; }

        public bool UseMultipleLoadsFiles { get; set; }

        public bool DoDynamicAnalysis { get; set; }

        public bool DoDynamicanalysisModelSuperPosition { get; set; }

        public bool DoStressStiffening { get; set; }

        public bool AddMarineGrowthWeightLoadCase { get; set; }

        public bool AddMarineGrowthWeightLoadCaseWasSetByStaticLoadCaseSestraTask { get; set; }

        public bool RunWajac { get; set; }
        public bool RunMerger { get; set; }
        public bool RunSeismicAccelerationMerger { get; set; }
        public bool RunSestra { get; set; }
        public bool RunUlsStaticLoadCase { get; set; }
        public bool RunGensod { get; set; }
        public bool RunSplice { get; set; }
        public bool RunPostProcessing { get; set; }
        public bool RunCleanUp { get; set; }
        public bool RunConversionToBHawC { get; set; }
        public bool RunBHawCEigenvalueLoadCase { get; set; }
        public bool RunCalmSeaGravityBHawCLoadCase { get; set; }
        public bool RunBladedToSinConverter { get; set; }
        public bool RunVtsToInterfaceConverter { get; set; }
        public bool RunBHawCToInterfaceConverter { get; set; }
        public bool RunFloatingWasimSetup { get; set; }
        public bool RunFloatingWasimSolve { get; set; }
        public bool RunFloatingWasimSnapshots { get; set; }
        public bool RunFloatingWasimStru { get; set; }

        public WindMergeData WindMergeData { get; set; } = new WindMergeData();

        public SeismicAccelerationMergeData SeismicAccelerationMergeData { get; set; } = new SeismicAccelerationMergeData();

        public WajacContext WajacContext { get; set; } = new WajacContext();

        public SesamCoreContext SesamCoreInput { get; set; }

        public BHawCAndVtsToInterfaceContext BHawCAndVtsToInterfaceContext { get; set; }

        public CleanUpData CleanUpData { get; set; }

        /// <summary>A load case needs its model, combination and folder to run.</summary>
        public bool Validate() => Model?.ProjectSettings != null && Combination != null && !string.IsNullOrEmpty(WorkingDirectory);

        public bool RunWillUseDirectResultInputFile() => Combination?.HasDirectResultInputFile() ?? false;

        public bool RunWillNotUseDirectResultInputFile() => !RunWillUseDirectResultInputFile();

        /// <summary>Without dynamic analysis the time steps are solved quasi-statically.</summary>
        public bool DoQuasiStaticAnalysis() => !DoDynamicAnalysis;

        /// <summary>The combination's own simulation length where it gives one, else the project's.</summary>
        public double GetSimulationLength()
            => Combination?.SeastatsSimulationLength > 0 ? Combination.SeastatsSimulationLength : Model.ProjectSettings.SimulationLength;

        /// <summary>The wave simulation starts at the combination's offset time.</summary>
        public double GetFirstPointInTimeForWaveSimulation() => Combination?.OffsetTime ?? 0;

        public (string loadcasePrefix, string resultsPrefix, int superelementNumber) GetPrefixesAndSuperelementNumber()
            => TasksHelper.GetPrefixesAndSuperelementNumber(this);
    }
}
