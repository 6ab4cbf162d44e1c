using GALDALOR.Sesam.Commons.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using MELVENIX.Sesam.Sif.FatigueResultMapper;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.InputCreator.Sestra.InputFile;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace GALDALOR.Sesam.Wind.ExecutionModel
{
    /// <summary>Sestra on the single loads file that Wajac and the merge steps wrote (no Splice).</summary>
    public class SestraTask : SestraTaskBase
    {
    }

    /// <summary>
    /// Sestra on multiple loads files: the structure, the loads (L prefix) and the results each keep
    /// their own prefix, so SESTRA.INP is written for those prefixes.
    /// </summary>
    public class MLFSestraTask : SestraTaskBase
    {
        protected virtual string AnalysisType => SestraInputFile.AnalysisTypes.SingleSuperElement;

        protected override void PrepareSestraInput(SesamWindLoadcase lc)
        {
            if (!ExecutionFileHelper.CopyStructureFileToWaveWindCombinationDirectory(lc))
                LogAndThrowException($"Unable to copy structure file to {lc.WorkingDirectory}", lc.WorkingDirectory, GetDisplayApplicationName(), nameof(PrepareSestraInput));
            CreateSestraInputFileFor(lc, TasksHelper.GetNewSestraInputPrefixes(lc), AnalysisType);
        }

        /// <summary>SESTRA.INP from the template of the analysis type, with the project's dynamic-analysis settings.</summary>
        protected internal static void CreateSestraInputFileFor(SesamWindLoadcase lc, SestraInputPrefixesModel prefixes, string analysisType)
        {
            var settings = lc.Model.ProjectSettings;
            var inputFile = new SestraInputFile(lc.ProjectDirectory, lc.WorkingDirectory, SestraInputFileName);
            if (!inputFile.CreateInputFile(prefixes, analysisType, lc.DoDynamicAnalysis, settings.TimeIncrement,
                    lc.DoDynamicanalysisModelSuperPosition, settings.NumberOfEigenvaluesUsedForModalSuperPosition,
                    ExecutionFileHelper.GetNumberOfOfSuperElementPoints(lc), settings.RayleighDampingMassMatrixFactor,
                    settings.RayleighDampingStiffnessMatrixFactor, lc.ConvertFormat))
                LogAndThrowException($"Could not create {SestraInputFileName}.", lc.WorkingDirectory, "Sestra", nameof(CreateSestraInputFileFor));
        }
    }

    /// <summary>
    /// The static ULS load case: Sestra on the permanent loads (buoyancy, marine growth, self weight)
    /// in the load case's PermanentLoads folder, before the dynamic run.
    /// </summary>
    public class StaticLoadCaseSestraTask : MLFSestraTask
    {
        public const string PermanentLoadsFolder = "PermanentLoads";

        protected override void PreExecute(IScope scope, object context)
        {
            var lc = ExecutionFileHelper.GetLc(context);
            lc.WorkingDirectory = FileUtils.GetValidatedPathUnderRoot(lc.InitialWorkingDirectory, PermanentLoadsFolder);
            Directory.CreateDirectory(lc.WorkingDirectory);
            // The static run holds the marine growth weight as its own load case.
            lc.AddMarineGrowthWeightLoadCase = lc.Model.ProjectSettings.BuoyancyAndMarineGrowth != BuoyancyAndMarineGrowthType.Manual;
            lc.AddMarineGrowthWeightLoadCaseWasSetByStaticLoadCaseSestraTask = true;
            base.PreExecute(scope, context);
        }

        protected override void PostExecute(IScope scope, object context)
        {
            var lc = ExecutionFileHelper.GetLc(context);
            try
            {
                base.PostExecute(scope, context);
            }
            finally
            {
                lc.WorkingDirectory = lc.InitialWorkingDirectory;
            }
        }
    }

    /// <summary>Sestra for the superelement (BHawC) conversion of a load case.</summary>
    public class SestraForBHawCTask : SestraTask
    {
        protected override void PrepareSestraInput(SesamWindLoadcase lc)
        {
            if (!ExecutionFileHelper.CopyStructureFileToWaveWindCombinationDirectory(lc))
                LogAndThrowException($"Unable to copy structure file to {lc.WorkingDirectory}", lc.WorkingDirectory, GetDisplayApplicationName(), nameof(PrepareSestraInput));
            var structurePrefix = FileNames.GetStructureFilePrefix(lc.StructureFileName);
            var loadsPrefix = FileNames.GetSestraFilePrefix(FileNames.FindWaveLoadsFile(lc.StructureFilePath, lc.WindMergeData.FemFileNumber, lc.WorkingDirectory));
            MLFSestraTask.CreateSestraInputFileFor(lc, SestraInputPrefixesFactory.CreatePrefixes(structurePrefix, loadsPrefix, structurePrefix), SestraInputFile.AnalysisTypes.BHawC);
        }
    }

    /// <summary>Sestra for the superelement conversion on multiple loads files.</summary>
    public class MLFSestraForBHawCTask : MLFSestraTask
    {
        protected override string AnalysisType => SestraInputFile.AnalysisTypes.BHawC;
    }

    /// <summary>The eigenvalue load case of a superelement.</summary>
    public class SestraBHawCEigenValueLoadCaseTask : MLFSestraTask
    {
        protected override string AnalysisType => SestraInputFile.AnalysisTypes.BHawCEigenvalue;
    }

    /// <summary>The calm-sea gravity load case of a superelement.</summary>
    public class SestraCalmSeaGravityBHawCLoadCaseTask : MLFSestraTask
    {
        protected override string AnalysisType => SestraInputFile.AnalysisTypes.BHawC;
    }

    /// <summary>
    /// Merges the results of the static ULS load case (PermanentLoads folder) into the results of the
    /// dynamic run, as the results file post-processing reads.
    /// </summary>
    public class SinMergeTask : SesamExecutableTask<SesamWindLoadcase>
    {
        private const string ExplicitlyGivenApplicationName = "SIN Merge";

        public SinMergeTask()
        {
            Application = ExplicitlyGivenApplicationName;
            Name = "Merge SIN files";
        }

        protected override void ExecuteTask(IScope scope, SesamWindLoadcase lc)
        {
            var dynamicResults = Path.Combine(lc.InitialWorkingDirectory, ExecutionFileHelper.GetRSinFileName(lc));
            var staticFolder = Path.Combine(lc.InitialWorkingDirectory, StaticLoadCaseSestraTask.PermanentLoadsFolder);
            var staticResults = Directory.Exists(staticFolder) ? Path.Combine(staticFolder, ExecutionFileHelper.GetRSinFileName(lc)) : null;
            if (staticResults == null || !File.Exists(staticResults))
                return;
            WriteApplicationVersionUsedToDisk(lc, lc.InitialWorkingDirectory, ExplicitlyGivenApplicationName);
            var merged = Path.Combine(lc.InitialWorkingDirectory, ExecutionFileHelper.GetSinResultFileWithNewSuffix(lc));
            var status = new FatigueResultMerger(lc.InitialWorkingDirectory).Merge(dynamicResults, staticResults, merged);
            if (status != 0)
                LogAndThrowException($"Merging {staticResults} into {dynamicResults} failed (status {status}).", lc.InitialWorkingDirectory, ExplicitlyGivenApplicationName, nameof(ExecuteTask));
            WriteApplicationVersionUsedEndDateTimeToDisk(lc.InitialWorkingDirectory, ExplicitlyGivenApplicationName);
            if (scope != null) { scope.Progress = 1; scope.Status = "SIN merge completed"; scope.Update(); }
        }
    }
}
