/*
 * Runs a Sestra dynamic analysis followed by a Sesam Core fatigue check on one wind load case.
 * Before execution it checks the Sesam Core version, records run metadata, and validates that the
 * structure file and at least one hot spot or screening check are set. It then copies the
 * structure file into the working directory, writes SESTRA.INP, and edits the model S file for the
 * dynamic run. Finally it fills a FatigueAnalysisSpecification with paths relative to the working
 * directory and hands it to the base class, which writes the JSON and the local fatigue command
 * line. Any failure during preparation is logged with the working directory and re-raised.
 */
using GALDALOR.Sesam.Commons.ExecutionModel;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;

using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Sif.FatigueResultMapper;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.DamageResults;
using GALDALOR.Sesam.Wind.ExecutionModel.Contexts;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.InputCreator.Sestra.InputFile;
using MELVENIX.Sesam.Wind.InputCreator.Sestra.SFile;

using OBBEBEX.One.TaskExecution.ExecutionModel;

using FileExtension = MELVENIX.Sesam.Wind.Common.FileExtension;
using FileSymbol = MELVENIX.Sesam.Wind.Common.FileSymbol;

namespace GALDALOR.Sesam.Wind.ExecutionModel.Tasks.SesamCore
{
    public sealed class SesamCoreFatigueAnalysisTask : SesamCoreBaseTask
    {
        public const string ApplicationDisplayName = "Sestra + Sesam Core";
        protected override string GetDisplayApplicationName() => ApplicationDisplayName;

        public SesamCoreFatigueAnalysisTask()
        {
            Name = "Run Sesam Core Fatigue Analysis";
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Required to catch all exceptions so that they can be logged and rethrown.")]
        protected override void PreExecute(IScope scope, object context)
        {
            base.PreExecute(scope, context);

            // Contexts that are not wind load cases get only the base preparation and no Sesam
            // Core input.
            if (context is not SesamWindLoadcase loadcase)
            {
                return;
            }

            try
            {
                if (!AppVersionExists(Application, MinimumVersionOfSesamCore, loadcase))
                {
                    LogAndThrowException($"{Application} 4.1.0 is needed.", loadcase.WorkingDirectory, Application,
                        string.Empty);
                }

                SetJobStatusAndApplicationsUsedData(scope, loadcase);

                ValidateLoadCase(loadcase);

                CopyFemFile(loadcase);

                string sestraInp = PrepareSestraInput(loadcase, out string loadInputFile);
                PrepareSesamCoreInput(loadcase, sestraInp, loadInputFile);
            }
            catch (Exception ex)
            {
                LogAndThrowException(ex, loadcase.WorkingDirectory, GetDisplayApplicationName(), nameof(PreExecute));
            }
        }

        /// <summary>
        /// Adds a structure file requirement on top of the base checks: the path must be set and
        /// must exist on disk.
        /// </summary>
        protected override void ValidateLoadCase(SesamWindLoadcase windLoadCase)
        {
            base.ValidateLoadCase(windLoadCase);
            if (string.IsNullOrEmpty(windLoadCase.StructureFilePath))
            {
                LogAndThrowException("Structure Model file is not specified.", windLoadCase.InitialWorkingDirectory,
                    GetDisplayApplicationName(), nameof(ValidateLoadCase));
            }

            if (!File.Exists(windLoadCase.StructureFilePath))
            {
                LogAndThrowException("Structure Model file " + windLoadCase.StructureFilePath + " does not exist.",
                    GetDisplayApplicationName(), nameof(ValidateLoadCase), "");
            }
        }

        /// <summary>
        /// Writes SESTRA.INP and locates the wave load (L) file that matches the structure file's
        /// number in the working directory; a missing L file is an error. It then adjusts the model
        /// S file for the dynamic run using the first wave time, the post-processing increment and
        /// the simulation length, and applies ramp-up handling. The L file path is returned through
        /// loadInputFile.
        /// </summary>
        private string PrepareSestraInput(SesamWindLoadcase loadcase, out string loadInputFile)
        {
            string sestraInp = GenerateSestraInputFile(loadcase, out int topLevelSuperElementNumber);

            (string structureFilePrefix, int numberFromStructureFile) = FileNames.GetStructureFilePrefixAndNumber(loadcase.Model.ProjectSettings.StructureFile);
            loadInputFile = FileNames.FindWaveLoadsFile(loadcase.StructureFilePath, numberFromStructureFile, loadcase.WorkingDirectory, false);

            if (string.IsNullOrEmpty(loadInputFile))
            {
                LogAndThrowException("Cannot find suitable L file.", loadcase.WorkingDirectory,
                    GetDisplayApplicationName(), nameof(PreExecute));
            }

            string modelSfileToEdit = FileNames.GetSesamFilePath(loadcase.WorkingDirectory, structureFilePrefix,
                FileSymbol.Model, numberFromStructureFile, FileExtension.SKJELETT);
            SFileHelper.ModifySfileForDynamicAnalyses(modelSfileToEdit,
                true,
                loadcase.GetFirstPointInTimeForWaveSimulation(), loadcase.Model.ProjectSettings.OutputPostProcessingTimeIncrement, loadcase.GetSimulationLength());
            SestraTaskBase.HandleRampUpTime(loadcase, modelSfileToEdit);
            return sestraInp;
        }

        /// <summary>
        /// Creates the hot spot and screening journal copies, then builds the run specification. A
        /// check without a journal or model file gets empty entries, because null paths resolve to
        /// empty strings.
        /// </summary>
        private void PrepareSesamCoreInput(SesamWindLoadcase loadcase, string sestraInp, string loadInputFile)
        {
            SesamCoreContext sesamCoreInput = loadcase.SesamCoreInput;

            string hotSpotModelJnlFilePath = CreateJnlFile(loadcase, sesamCoreInput.HotSpotCheckInput?.CommandFilePath);
            string screeningModelJnlFilePath = CreateJnlFile(loadcase, sesamCoreInput.ScreeningCheckInput?.CommandFilePath);

            var runSpec = new FatigueAnalysisSpecification
            {
                SestraInputFile = GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(sestraInp, loadcase),
                HotSpotCommandFile = GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(hotSpotModelJnlFilePath, loadcase),
                HotSpotModelFile = GetHotSpotModelFilePathRelativeToWorkingDirectory(sesamCoreInput.HotSpotCheckInput?.ModelFilePath, loadcase),
                
                ScreeningCommandFile = GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(screeningModelJnlFilePath, loadcase),
                ScreeningModelFile = GetScreeningModelFilePathRelativeToWorkingDirectory(sesamCoreInput.ScreeningCheckInput?.ModelFilePath, loadcase),
                
                ModelFile = Path.GetFileName(loadcase.StructureFilePath),
                LoadFile = loadInputFile,
                ResultsInterfaceFile = FileNames.GetResultsInterfaceFile(loadcase.Model.ProjectSettings.StructureFile)
            };

            // No response reconstruction specification is passed, so the base class writes this
            // specification as the normal Sesam Core input.
            PrepareSesamCoreRunSpecification(loadcase.SesamCoreInput!, runSpec, loadcase);
        }

        /// <summary>
        /// Writes SESTRA.INP in the working directory after checking the superelement number taken
        /// from the structure file. The output always saves force contributions, and adds
        /// displacements when the project asks for them. The full path of the written file is
        /// returned.
        /// </summary>
        internal string GenerateSestraInputFile(SesamWindLoadcase lc, out int topLevelSuperElementNumber)
        {
            (string superElementFilePrefix, string resultsFilePrefix, int superElementNumberFromStructureFile) =
                TasksHelper.GetPrefixesAndSuperelementNumber(lc);

            if (!DomainValidation.IsValidSuperelementNumber(superElementNumberFromStructureFile))
            {
                LogAndThrowException($"Superelement number {superElementNumberFromStructureFile} is invalid.",
                    lc.InitialWorkingDirectory, GetDisplayApplicationName(), nameof(GenerateSestraInputFile));
            }

            SestraInputFile.OutputModes outputMode = SestraInputFile.OutputModes.SaveForceContributionsToFileMode;

            // The eigenvalue count passed to Sestra comes from the number of superelement points
            // found for the load case.
            int nrOfEigenvaluesUsedInModalSuperPosition = ExecutionFileHelper.GetNumberOfOfSuperElementPoints(lc);

            topLevelSuperElementNumber = superElementNumberFromStructureFile;


            // The stale model S file is found with the results prefix as it stands before the
            // displacement setting can replace it below.
            var modelSfile = FileNames.GetSesamFilePath(lc.WorkingDirectory, resultsFilePrefix, FileSymbol.Model, superElementNumberFromStructureFile, FileExtension.SKJELETT);
            SFileHelper.DeleteSFile(modelSfile);

            if (lc.Model.ProjectSettings.SaveDisplacementsToFile)
            {
                outputMode |= SestraInputFile.OutputModes.DisplacementsToFileMode;
                // When displacements are saved, results are written under the superelement prefix
                // instead of the separate results prefix.
                resultsFilePrefix = superElementFilePrefix;
            }

            var sestraInputFile = new SestraInputFile(lc.ProjectDirectory, lc.WorkingDirectory, "SESTRA.INP")
            {
                TopLevelSuperElement = topLevelSuperElementNumber,
                OutputMode = outputMode,
                FixedStructureType = lc.Model.ProjectSettings.StructureType == SesamWindModel.StructureType.FIXED
            };

            sestraInputFile.CreateInputFile(SestraInputPrefixesFactory.CreatePrefixes(superElementFilePrefix, resultsFilePrefix, resultsFilePrefix),
                "SingleSuperElement",
                lc.DoDynamicAnalysis,
                lc.Model.ProjectSettings.TimeIncrement,
                lc.DoDynamicanalysisModelSuperPosition,
                lc.Model.ProjectSettings.NumberOfEigenvaluesUsedForModalSuperPosition,
                nrOfEigenvaluesUsedInModalSuperPosition,
                lc.Model.ProjectSettings.RayleighDampingMassMatrixFactor,
                lc.Model.ProjectSettings.RayleighDampingStiffnessMatrixFactor,
                lc.ConvertFormat);

            return sestraInputFile.GetFileWithFullPath();
        }

        /// <summary>
        /// Builds the local command line: fatigue with the quoted JSON path and working directory,
        /// one flag for each enabled check or debug, then the extra arguments and full. For
        /// example, with only hot spots enabled and no extra arguments, the -hs flag is followed by
        /// two spaces and then full, because the space before ExtraCmdLineArgs is always added.
        /// </summary>
        protected internal override string PrepareArgsForLocal(string jsonFilePath, string loadcaseDirectory, SesamCoreContext input, SesamWindLoadcase? loadcase = null)
        {
            var coreArgs = new StringBuilder()
                .Append($"fatigue -i \"{jsonFilePath}\" -wd \"{loadcaseDirectory}\"")
                .Append(input.RunHotSpotsCheck ? " -hs" : string.Empty)
                .Append(input.RunScreeningCheck ? " -s" : string.Empty)
                .Append(input.Debug ? " -dbg" : string.Empty)
                .Append($" {input.ExtraCmdLineArgs}")
                .Append(" full")
                .ToString();

            return coreArgs;
        }
    }
}
