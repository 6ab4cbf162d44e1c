/*
 * Runs the fatigue response reconstruction step for a load case on top of the SesamCore base task.
 * PreExecute checks the tool version and the fatigue time window, records job status, validates
 * the load case and copies the FEM file. It then calls PrepareSesamCoreInput, which gathers every
 * input path into a FatigueAnalysisSpecification. Uncoupled runs take SIMA motion, wave and force
 * files from the SIMA output folder, while coupled runs point at the Bladed output folder. Either
 * folder may hold a ReconstructionInput.json that supplies reconstruction settings.
 * PrepareArgsForLocal turns the context flags into the command line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Sesam.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MELVENIX.Sesam.RecTool.RecTool1;
using MELVENIX.Sesam.SifApi.Core;
using GALDALOR.Sesam.Wind.ExecutionModel.Contexts;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.ModifyInputFiles;
using MELVENIX.Sesam.Core.Messages;

namespace GALDALOR.Sesam.Wind.ExecutionModel.Tasks.SesamCore
{
    public sealed class SesamCoreResponseReconstructionTask : SesamCoreBaseTask
    {
        /// <summary>
        /// Shared by GetDisplayApplicationName, so error messages from this task carry this name.
        /// </summary>
        public const string ApplicationDisplayName = "Sesam Core Response Reconstruction";

        protected override string GetDisplayApplicationName()
        {
            return ApplicationDisplayName;
        }

        public SesamCoreResponseReconstructionTask()
        {
            Name = "Run Sesam Core Response Reconstruction";
        }

        /// <summary>
        /// Only SesamWindLoadcase contexts are handled; any other context returns right after the
        /// base step. Any exception raised by the steps is caught and handed to
        /// LogAndThrowException, tagged "PreExecute" with the working directory.
        /// </summary>
        protected override void PreExecute(IScope scope, object context)
        {
            base.PreExecute(scope, context);

            if (context is not SesamWindLoadcase loadcase)
                return;

            try
            {
                // Fails when AppVersionExists finds no Application version that meets
                // MinimumVersionOfSesamCore for this load case.
                if (!AppVersionExists(Application, MinimumVersionOfSesamCore, loadcase))
                    LogAndThrowException($"{Application} 4.1.0 is needed.", loadcase.WorkingDirectory, Application);

                // A stop time of zero or less means no stop time and skips the check. With offset
                // 100, a stop of 50 or 100 fails, while a stop of 0 or 150 passes.
                if (loadcase.Combination.FatigueStopTime > 0 && loadcase.Combination.FatigueStopTime <= loadcase.Combination.OffsetTime)
                    LogAndThrowException($"Stop time must be greater than start time.", loadcase.WorkingDirectory, GetDisplayApplicationName(), "PreExecute");

                // The stored execution-information XML is removed only when Morison loads are left
                // out of the reconstruction.
                if (!(loadcase.Model.ProjectSettings.ResponseReconstruction.IncludeMorisonLoads))
                    DeleteXmlFileStoringExecutionInformation(loadcase);

                SetJobStatusAndApplicationsUsedData(scope, loadcase);

                ValidateLoadCase(loadcase);

                // Runs before PrepareSesamCoreInput, which refers to the model only by the file
                // name of StructureFilePath.
                CopyFemFile(loadcase);

                PrepareSesamCoreInput(loadcase);
            }
            catch (Exception ex)
            {
                LogAndThrowException(ex, loadcase.WorkingDirectory, GetDisplayApplicationName(), "PreExecute");
            }
        }

        /// <summary>
        /// Builds the full SesamCore fatigue specification for this load case and passes it to
        /// PrepareSesamCoreRunSpecification. Missing required files or folders end in
        /// LogAndThrowException.
        /// </summary>
        private void PrepareSesamCoreInput(SesamWindLoadcase loadcase)
        {
            SesamCoreContext input = loadcase.SesamCoreInput;

            // The command file path is null when the check input is absent. Whatever CreateJnlFile
            // returns decides whether the specification gets a path or "".
            string strCommandFileHotSpots = CreateJnlFile(loadcase, input.HotSpotCheckInput?.CommandFilePath);
            string strCommandFileScreening = CreateJnlFile(loadcase, input.ScreeningCheckInput?.CommandFilePath);

            // This flag picks the data source throughout: the Bladed output folder when coupled,
            // the SIMA output files otherwise.
            bool isCoupledAnalysis = loadcase.Model.ProjectSettings.CoupledAnalysisType == SesamWindModel.CoupledAnalysisType.CoupledAnalysis;

            // NB: The order of those unit response filenames matter! They must have the same order as
            // the input variables in the subsequent SesamCore task
            var (error, resultsDiffractionUnitResponsesFile, resultsNodalUnitResponsesFile, resultsDiffractionForceRaoFile, resultsRadiationTxUnitResponsesFile,
                resultsRadiationTyUnitResponsesFile, resultsRadiationTzUnitResponsesFile, (resultsRadiationRxUnitResponsesFile, resultsRadiationRyUnitResponsesFile,
                    resultsRadiationRzUnitResponsesFile, _, _)) =
                MELVENIX.Sesam.Wind.Helpers.File.PrecomputeFiles.GetPrecomputedUnitResponseFilesAndMessages(loadcase.Model, loadcase.ProjectDirectory, string.Empty);

            // Any message from the precompute lookup stops preparation before paths are resolved.
            if (!string.IsNullOrEmpty(error))
            {
                LogAndThrowException(error, loadcase.WorkingDirectory, GetDisplayApplicationName(), "PreExecute");
            }

            // Check Sima output files missing
            if (!isCoupledAnalysis && (string.IsNullOrEmpty(loadcase.Combination.SimaOutputFilesFolder) ||
                                       !Directory.Exists(loadcase.Combination.SimaOutputFilesFolder)))
                LogAndThrowException($"Sima output files folder is missing.", loadcase.WorkingDirectory, GetDisplayApplicationName(), "PreExecute");

            // A null folder becomes "", so the result is ProjectDirectory itself. An absolute
            // folder replaces ProjectDirectory, as Path.Combine does with rooted paths.
            string bladedOutputFilesFullFolder = Path.Combine(loadcase.ProjectDirectory,
                (isCoupledAnalysis ? loadcase.Combination.BladedOutputFilesFolder : loadcase.Combination.SimaOutputFilesFolder) ?? "");

            // SIMA files share one base name with different extensions; for example, name "run1"
            // gives run1.motion, run1.wave, run1.wavecomponents and run1.force. All four stay null
            // for coupled runs.
            string simaMotions = !isCoupledAnalysis ? Path.Combine(bladedOutputFilesFullFolder, loadcase.Combination.SimaOutputFilesName + ".motion") : null;
            string simaWave = !isCoupledAnalysis ? Path.Combine(bladedOutputFilesFullFolder, loadcase.Combination.SimaOutputFilesName + ".wave") : null;
            string simaWaveComponents = !isCoupledAnalysis ? Path.Combine(bladedOutputFilesFullFolder, loadcase.Combination.SimaOutputFilesName + ".wavecomponents") : null;
            string simaForce = !isCoupledAnalysis ? Path.Combine(bladedOutputFilesFullFolder, loadcase.Combination.SimaOutputFilesName + ".force") : null;
            string bladedRunPath = isCoupledAnalysis ? bladedOutputFilesFullFolder : null;

            // The optional JSON is looked up in the same folder as the analysis output files.
            RecToolInput? recToolInput = ReadDlcSpecificRecToolInputIfItExists(bladedOutputFilesFullFolder);

            // The second timing value is discarded; start, stop and step count feed the Morison
            // load fields below.
            var (totalSimaTimeStart, _, totalSimaTimeStop, numberOfSteps) = GetTimingParameters(loadcase, forReconstruction: true);

            // The Nullable is unwrapped into a local copy and the flag is set. The copy is then
            // stored back, because a Nullable's Value cannot be changed in place.
            RecToolInput reconstructionInput = recToolInput.Value;
            // Wave elevation drives diffraction only for uncoupled runs that do not use the wave
            // components elevation file.
            reconstructionInput.UseWaveElevationForDiffraction = !isCoupledAnalysis && !loadcase.Model.ProjectSettings.ResponseReconstruction.WasimSolveSimaUseWaveComponentsElevationFile;
            recToolInput = reconstructionInput;

            // The null-conditional chain treats missing settings as "no Morison loads", giving a
            // null path.
            string morisonLoadPath = (loadcase.Model.ProjectSettings?.ResponseReconstruction?.IncludeMorisonLoads) == true ? GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(GetMorisonLoadPath(loadcase), loadcase) : null;

            // Optional inputs use different empty markers. Morison fields become 0 when loads are
            // excluded, and absent hot spot or screening files become "". SIMA paths are null for
            // coupled runs. An uncoupled run that does not use the wave or wave-components file
            // gets "".
            FatigueAnalysisSpecification specification = new FatigueAnalysisSpecification
            {
                MorisonLoadPath = morisonLoadPath,
                MorisonLoadTimeInitial = (loadcase.Model.ProjectSettings?.ResponseReconstruction?.IncludeMorisonLoads) == true ? (double)totalSimaTimeStart : 0.0,
                MorisonLoadTimeDelta = (loadcase.Model.ProjectSettings?.ResponseReconstruction?.IncludeMorisonLoads) == true ? (double)totalSimaTimeStop : 0.0,
                MorisonLoadNumberOfSteps = ((loadcase.Model.ProjectSettings?.ResponseReconstruction?.IncludeMorisonLoads) == true ? numberOfSteps : 0),
                HotSpotCommandFile = string.IsNullOrEmpty(strCommandFileHotSpots) ? "" : GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(Path.Combine(loadcase.ProjectDirectory, strCommandFileHotSpots), loadcase),
                HotSpotModelFile = string.IsNullOrEmpty(input.HotSpotCheckInput?.ModelFilePath) ? "" : GetHotSpotModelFilePathRelativeToWorkingDirectory(Path.Combine(loadcase.ProjectDirectory, input.HotSpotCheckInput.ModelFilePath), loadcase),
                ScreeningCommandFile = string.IsNullOrEmpty(strCommandFileScreening) ? "" : GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(Path.Combine(loadcase.ProjectDirectory, strCommandFileScreening), loadcase),
                ScreeningModelFile = string.IsNullOrEmpty(input.ScreeningCheckInput?.ModelFilePath) ? "" : GetScreeningModelFilePathRelativeToWorkingDirectory(Path.Combine(loadcase.ProjectDirectory, input.ScreeningCheckInput.ModelFilePath), loadcase),
                ModelFile = Path.GetFileName(loadcase.StructureFilePath),
                ResultsInterfaceFile = FileNames.GetResultsInterfaceFile(loadcase.Model.ProjectSettings?.StructureFile ?? ""),
                NodalUnitResponsesPath = GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(resultsNodalUnitResponsesFile ?? "", loadcase),
                DiffractionUnitResponsesPath = GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(resultsDiffractionUnitResponsesFile ?? "", loadcase),
                RadiationTxUnitResponsesPath = GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(resultsRadiationTxUnitResponsesFile ?? "", loadcase),
                RadiationTyUnitResponsesPath = GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(resultsRadiationTyUnitResponsesFile ?? "", loadcase),
                RadiationTzUnitResponsesPath = GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(resultsRadiationTzUnitResponsesFile ?? "", loadcase),
                RadiationRxUnitResponsesPath = GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(resultsRadiationRxUnitResponsesFile ?? "", loadcase),
                RadiationRyUnitResponsesPath = GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(resultsRadiationRyUnitResponsesFile ?? "", loadcase),
                RadiationRzUnitResponsesPath = GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(resultsRadiationRzUnitResponsesFile ?? "", loadcase),
                SimaMotionsPath = !isCoupledAnalysis ? GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(Path.Combine(loadcase.ProjectDirectory, simaMotions), loadcase) : null,
                SimaWaveComponentsPath = !isCoupledAnalysis ? loadcase.Model.ProjectSettings.ResponseReconstruction.WasimSolveSimaUseWaveComponentsElevationFile ? GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(Path.Combine(loadcase.ProjectDirectory, simaWaveComponents), loadcase) : string.Empty : null,
                SimaWavePath = !isCoupledAnalysis ? loadcase.Model.ProjectSettings.ResponseReconstruction.WasimSolveSimaUseWaveElevationFile ? GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(Path.Combine(loadcase.ProjectDirectory, simaWave), loadcase) : string.Empty : null,
                SimaForcePath = !isCoupledAnalysis ? GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(Path.Combine(loadcase.ProjectDirectory, simaForce), loadcase) : null,
                BladedRunPath = isCoupledAnalysis ? bladedRunPath : null,
                ReconstructionInput = recToolInput
            };

            // No second argument is passed; everything this task needs travels in the
            // specification.
            PrepareSesamCoreRunSpecification(input, null, loadcase, specification);
        }

        /// <summary>
        /// For example, prefix "LC1" and superelement 2 give "LC1L2.FEM" inside the working
        /// directory.
        /// </summary>
        private string GetMorisonLoadPath(SesamWindLoadcase loadcase)
        {
            (string loadcasePrefix, _, int superelementNumber) = loadcase.GetPrefixesAndSuperelementNumber();
            string morisonLoadFileName = $"{loadcasePrefix}L{superelementNumber}.FEM";
            return Path.Combine(loadcase.WorkingDirectory, morisonLoadFileName);
        }

        /// <summary>
        /// Returns default settings when the folder is empty, the file is missing or the file is
        /// empty. It throws ApplicationException when the file cannot be read, is not a JSON
        /// object, has no top-level key matching a public instance property name of RecToolInput,
        /// or fails to deserialize. For example, {"Unknown": 1} is rejected even though it is valid
        /// JSON.
        /// </summary>
        public static RecToolInput? ReadDlcSpecificRecToolInputIfItExists(string folder)
        {
            if (string.IsNullOrEmpty(folder))
                return new RecToolInput();

            // The path is built from the folder and the fixed file name through
            // FileUtils.GetValidatedPathUnderRoot.
            string inputFilePath = FileUtils.GetValidatedPathUnderRoot(folder, "ReconstructionInput.json");
            if (!File.Exists(inputFilePath))
            {
                return new RecToolInput();
            }

            string dlcSpecificRecToolInputJsonString;
            try
            {
                dlcSpecificRecToolInputJsonString = File.ReadAllText(inputFilePath);
            }
            catch (Exception exception)
            {
                throw new ApplicationException("Cannot read contents of 'ReconstructionInput.json'");
            }

            if (string.IsNullOrEmpty(dlcSpecificRecToolInputJsonString))
                return new RecToolInput();

            JObject parsedJson;
            IEnumerable<string> propertyNames;
            try
            {
                parsedJson = JObject.Parse(dlcSpecificRecToolInputJsonString);
                // The Select is deferred, so the property names are only enumerated by the Any
                // check below.
                propertyNames = typeof(RecToolInput).GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).Select(p => p.Name);
            }
            catch (Exception exception)
            {
                throw new ApplicationException("'ReconstructionInput.json' seems to have the wrong format.");
            }

            // JObject's indexer matches key names exactly, so a key differing only in letter case
            // does not count here.
            if (!propertyNames.Any(property => parsedJson[property] != null))
            {
                throw new ApplicationException("'ReconstructionInput.json' does not contain any valid RecToolInput properties.");
            }

            try
            {
                return JsonConvert.DeserializeObject<RecToolInput>(dlcSpecificRecToolInputJsonString);
            }
            catch (Exception exception)
            {
                throw new ApplicationException("Cannot read deserialize contents of 'ReconstructionInput.json'");
            }
        }

        /// <summary>
        /// With jsonFilePath "in.json", hot spots on, screening and debug off and ExtraCmdLineArgs
        /// empty, the result is `fatigue -i "in.json" -rec -hs ` with a trailing space. The "-rec"
        /// switch is always present.
        /// </summary>
        protected override internal string PrepareArgsForLocal(string jsonFilePath, string loadcaseDirectory, SesamCoreContext input, SesamWindLoadcase loadcase = null)
        {
            StringBuilder args = new StringBuilder()
                .Append($@"fatigue -i ""{jsonFilePath}""")
                .Append(" -rec")
                .Append(input.RunHotSpotsCheck ? " -hs" : string.Empty)
                .Append(input.RunScreeningCheck ? " -s" : string.Empty)
                .Append(input.Debug ? " -dbg" : string.Empty)
                .Append($" {input.ExtraCmdLineArgs}");

            return args.ToString();
        }
    }
}
