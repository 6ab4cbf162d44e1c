using GALDALOR.Sesam.Commons.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.InputCreator;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace GALDALOR.Sesam.ExecutionModel
{
    /// <summary>
    /// Runs Wajac for a load case: the wave loads of its sea state (the workspace's WAJAC_&lt;n&gt;.INP,
    /// filled in with the combination's waves) on the structure, as a loads file for the solver.
    /// </summary>
    public class WajacTask : WajacTaskBase
    {
        public const string WajacInputFileName = "WAJAC.INP";

        /// <summary>Permanent loads (buoyancy, marine growth) go to their own loads file.</summary>
        protected virtual bool IsPermanentLoad => false;

        /// <summary>The loads are written without the wave load commands (calm sea).</summary>
        protected virtual bool WithOutLoadCommands => false;

        public WajacTask()
        {
            DefaultExecutableName = "wajac";
        }

        protected override void PreExecute(IScope scope, object context)
        {
            var lc = ExecutionFileHelper.GetLc(context);
            try
            {
                SetJobStatus(lc, scope);
                CheckUpdateInputData(lc);
                IfTheRunWasStartedFromSWiM5_2WeNeedToEnableAllCellsInOrderNotToGetBlankValuesForSomeWajacVariables(ref lc);
                DeleteXmlFileStoringExecutionInformation(lc);
                WriteApplicationVersionUsedToDisk(lc, lc.WorkingDirectory, Application);
                WriteMetaDataToDisk(lc, true, false, false);
                WriteSelectedAnalysisStepForTheRunToDisk(lc);
                if (!ExecutionFileHelper.CopyStructureFileToWaveWindCombinationDirectory(lc))
                    LogAndThrowException($"Unable to copy structure file to {lc.WorkingDirectory}", lc.WorkingDirectory, Application, nameof(PreExecute));
                DeletePreviouslyGeneratedOutputIfExists(lc.WorkingDirectory, Application, lc.StructureFileName, lc.WindMergeData.FemFileNumber);
                CreateInputFile(lc);
                lc.Arguments = "/interface=line /input=" + WajacInputFileName;
            }
            catch (Exception exception)
            {
                LogAndThrowException(exception, lc.WorkingDirectory, Application, nameof(PreExecute));
            }
        }

        /// <summary>WAJAC.INP from the sea state's template, with the combination's wave heights, periods and peak shapes.</summary>
        protected void CreateInputFile(SesamWindLoadcase lc)
        {
            var settings = lc.Model.ProjectSettings;
            var (heights, periods, peaks, heights2, periods2, peaks2) = UpdateHeightsPeriodsPeakShapesAndSigmas(lc);
            var template = FileUtils.GetValidatedPathUnderRoot(lc.ProjectDirectory, $"WAJAC_{lc.Combination.SeaStateFileNumber}.INP");
            var structurePrefix = FileNames.GetStructureFilePrefix(lc.StructureFileName);
            var outputPrefix = FileNames.GetWajacOutputL(lc.StructureFileName, lc.WindMergeData.FemFileNumber, IsPermanentLoad);
            outputPrefix = outputPrefix.Substring(0, outputPrefix.LastIndexOf('_') + 1);
            if (lc.WajacContext.SeastateSimlength <= 0)
                lc.WajacContext.SeastateSimlength = lc.GetSimulationLength();
            var inputFile = new WajacInputFile(lc.WorkingDirectory, WajacInputFileName);
            if (!inputFile.CreateInputFile(template, structurePrefix, outputPrefix, lc.Combination, 1, lc.WajacContext.SeastateSimlength,
                    settings.SmallestWavePeriod, settings.TimeStep, settings.Depth + lc.Combination.WaterDepthDifference,
                    settings.HeightOfStructureBelowMudLine, heights, heights2, periods, periods2, SigmaA, SigmaB, peaks, peaks2,
                    IsPermanentLoad, settings.BuoyancyAndMarineGrowth, WithOutLoadCommands, gravity: -settings.Gravity))
                LogAndThrowException($"Could not create {WajacInputFileName} from {template}.", lc.WorkingDirectory, Application, nameof(CreateInputFile));
        }

        protected override void PostExecute(IScope scope, object context)
        {
            var lc = ExecutionFileHelper.GetLc(context);
            WriteApplicationVersionUsedEndDateTimeToDisk(lc.WorkingDirectory, Application);
            CheckErrorsInWajacLisFile(lc, Application);
            try
            {
                MakeSureThatWajacCreatedTheExpectedAmountOfLoadcases(lc, IsPermanentLoad);
            }
            catch (Exception exception)
            {
                LogAndThrowException(exception, lc.WorkingDirectory, Application, nameof(PostExecute));
            }
        }
    }

    /// <summary>The buoyancy (and marine growth) loads of the static ULS load case, in their own permanent-loads file.</summary>
    public class StaticLoadCaseBuoyancyWajacTask : WajacTask
    {
        protected override bool IsPermanentLoad => true;

        protected override bool WithOutLoadCommands => true;

        public StaticLoadCaseBuoyancyWajacTask()
        {
            Name = "Run Wajac Buoyancy";
        }
    }

    /// <summary>Wajac for the superelement (BHawC) conversion of a load case.</summary>
    public class WajacForBHawCTask : WajacTask
    {
        public WajacForBHawCTask()
        {
            Name = "Run Wajac for Superelement";
        }
    }

    /// <summary>
    /// The calm-sea gravity (and eigenvalue) load cases of a superelement: Wajac without wave loads,
    /// leaving gravity and buoyancy.
    /// </summary>
    public class CalmSeaGravityBHawCLoadCaseTask : WajacTask
    {
        protected override bool WithOutLoadCommands => true;

        public CalmSeaGravityBHawCLoadCaseTask()
        {
            Name = "Run Superelement Calm Sea Gravity Wajac Loadcase";
        }
    }
}
