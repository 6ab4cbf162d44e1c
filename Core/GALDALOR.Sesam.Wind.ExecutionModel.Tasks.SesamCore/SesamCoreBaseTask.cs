/*
 * Base class for tasks that run the Sesam Core executable on a wind load case. It checks the load
 * case's Sesam Core input and turns journal templates and a fatigue specification into files in
 * the load case's working directory. It then stores the resulting command line on the load case as
 * its arguments. Subclasses supply the local argument string and the display name, and call these
 * helpers from their pre-execution step; the fatigue subclass validates first, then copies the
 * structure file, then writes the JSON input and arguments. After the run, PostExecute records the
 * application's end time in the working directory.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;

using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Wind.DamageResults;
using GALDALOR.Sesam.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Contexts;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using MELVENIX.Sesam.Wind.Helpers.File;

using OBBEBEX.One.TaskExecution.ExecutionModel;

using Newtonsoft.Json;

namespace GALDALOR.Sesam.Wind.ExecutionModel.Tasks.SesamCore
{
    public abstract class SesamCoreBaseTask : SesamExecutableTask<SesamWindLoadcase>
    {
        /// <summary>
        /// Minimum Sesam Core version; a subclass checks it with AppVersionExists before preparing
        /// any input.
        /// </summary>
        protected const string MinimumVersionOfSesamCore = "4.1.0";
        protected const string MinimumVersionOfSesamCoreForFixedUls = "5.5.0";
        
        /// <summary>
        /// Local Sesam Core API address, passed through the -url switch of the cloud command line
        /// built in PrepareArgsForCloud.
        /// </summary>
        protected const string ScoreApiUrl = "http://localhost:5100";

        protected FatigueAnalysisSpecification fatigueAnalysisSpecification;
        protected FatigueExecutionOptions fatigueExecutionOptions;

        /// <summary>
        /// Application names the tool for version lookups and logs, and DefaultExecutableName is
        /// the executable that gets started.
        /// </summary>
        protected SesamCoreBaseTask()
        {
            Application = "SesamCore";
            DefaultExecutableName = "score";
        }

        protected override void PostExecute(IScope scope, object context)
        {
            base.PostExecute(scope, context);

            SesamWindLoadcase loadcase = context as SesamWindLoadcase;

            // The load case may be null when the context is not a SesamWindLoadcase, so a null
            // working directory is passed on rather than dereferenced.
            WriteApplicationVersionUsedEndDateTimeToDisk(loadcase?.WorkingDirectory, GetDisplayApplicationName());
        }

        /// <summary>
        /// Rejects a load case with no Sesam Core input, with neither a hot spot nor a screening
        /// check, or with an enabled check that has no model file path.
        /// </summary>
        protected virtual void ValidateLoadCase(SesamWindLoadcase windLoadCase)
        {
            if (windLoadCase.SesamCoreInput == null)
            {
                LogAndThrowException("Sesam Core input file not found.", windLoadCase.InitialWorkingDirectory,
                    GetDisplayApplicationName(), nameof(ValidateLoadCase));
            }

            // The null-conditional accesses keep this check and the later ones from dereferencing
            // a missing SesamCoreInput. At least one check kind must be configured.
            if (windLoadCase.SesamCoreInput?.HotSpotCheckInput == null && windLoadCase.SesamCoreInput?.ScreeningCheckInput == null)
            {
                LogAndThrowException("Hot Spot Check or Screening Check is not enabled.", GetDisplayApplicationName(),
                    nameof(ValidateLoadCase),
                    "");
            }

            if (windLoadCase.SesamCoreInput?.HotSpotCheckInput != null &&
                string.IsNullOrEmpty(windLoadCase.SesamCoreInput.HotSpotCheckInput.ModelFilePath))
            {
                LogAndThrowException("Hot Spot Model file is not specified.", GetDisplayApplicationName(),
                    nameof(ValidateLoadCase),
                    "");
            }

            if (windLoadCase.SesamCoreInput?.ScreeningCheckInput != null &&
                string.IsNullOrEmpty(windLoadCase.SesamCoreInput.ScreeningCheckInput.ModelFilePath))
            {
                LogAndThrowException("Screening Model file is not specified.", GetDisplayApplicationName(),
                    nameof(ValidateLoadCase),
                    "");
            }
        }

        /// <summary>
        /// Copies a journal template from the project directory to the same relative name under the
        /// working directory, filling in the fatigue window. It returns the full target path, or
        /// null when no template is given, so a check without a command file yields null.
        /// </summary>
        protected string CreateJnlFile(SesamWindLoadcase loadcase, string inputJnlFile)
        {
            if (string.IsNullOrEmpty(inputJnlFile))
            {
                return null;
            }

            string previouslyValidatedInputJnlFile = FileUtils.GetValidatedPathUnderRoot(loadcase.ProjectDirectory, inputJnlFile);
            string previouslyValidatedTargetJnlPath = FileUtils.GetValidatedPathUnderRoot(loadcase.WorkingDirectory, inputJnlFile);

            try
            {
                string textReadText = File.ReadAllText(previouslyValidatedInputJnlFile);

                // The time series spans the longer of the simulation and the fatigue stop time.
                // For example, a simulation length of 600 and a stop time of 0 gives 600; a stop
                // time of 800 gives 800.
                double timeSeriesCalcLength = Math.Max(loadcase.GetSimulationLength(), loadcase.Combination.FatigueStopTime);
                double fatigueStart = loadcase.Combination.OffsetTime;
                double fatigueEnd = TimingsCalculator.GetFatigueEndValue(timeSeriesCalcLength,
                    loadcase.Combination.OffsetTime, loadcase.Combination.FatigueStopTime);

                // Invariant culture writes 12.5 rather than 12,5, so the placeholders get the same
                // decimal form whatever the machine's locale.
                textReadText = textReadText.Replace("#FATIGUESTART#", fatigueStart.ToString(CultureInfo.InvariantCulture));
                textReadText = textReadText.Replace("#FATIGUEEND#", fatigueEnd.ToString(CultureInfo.InvariantCulture));

                // Any earlier copy in the working directory is removed first, so the file always
                // holds this run's substituted values.
                if (File.Exists(previouslyValidatedTargetJnlPath)) File.Delete(previouslyValidatedTargetJnlPath);
                File.WriteAllText(previouslyValidatedTargetJnlPath, textReadText);

                return previouslyValidatedTargetJnlPath;
            }
            catch (Exception ex)
            {
                LogAndThrowException(ex, loadcase.InitialWorkingDirectory,
                    GetDisplayApplicationName(), nameof(PreExecute));
            }

            return null;
        }

        /// <summary>
        /// Writes the JSON specification and sets loadcase.Arguments from it. When
        /// responseReconstructionInput is supplied, that specification is written instead of
        /// scoreInput. Both routes write the same SesamCore_input.json, so only one specification
        /// exists per working directory.
        /// </summary>
        protected virtual void PrepareSesamCoreRunSpecification(SesamCoreContext input, FatigueAnalysisSpecification scoreInput,
           SesamWindLoadcase loadcase, FatigueAnalysisSpecification? responseReconstructionInput = null)
        {
            string scoreInputJsonFilePath = responseReconstructionInput == null
                ? PrepareSesamCoreInputJson(scoreInput, loadcase)
                : PrepareSesamCoreResponseReconstructionInputJson(responseReconstructionInput, loadcase);

            // The working directory is resolved through the same validated-path helper as every
            // other file, and the result becomes the -wd value of the local command line.
            string coreWorkingDir = FileUtils.GetValidatedPathUnderRoot(loadcase.WorkingDirectory, ".", true);
            string coreArgs = PrepareArgsForLocal(scoreInputJsonFilePath, coreWorkingDir, input, loadcase);
            loadcase.Arguments = coreArgs;
        }

        protected static string PrepareSesamCoreResponseReconstructionInputJson(FatigueAnalysisSpecification scoreInput, SesamWindLoadcase loadcase)
            => PrepareSesamCoreInputJsonFile(scoreInput, loadcase);

        protected static string PrepareSesamCoreInputJson(FatigueAnalysisSpecification scoreInput, SesamWindLoadcase loadcase) => PrepareSesamCoreInputJsonFile(scoreInput, loadcase);

        /// <summary>
        /// Serializes the specification as indented JSON into SesamCore_input.json in the working
        /// directory. Any earlier copy is removed first, and the path is returned through a second
        /// helper call with the extra flag set.
        /// </summary>
        private static string PrepareSesamCoreInputJsonFile(FatigueAnalysisSpecification scoreInput, SesamWindLoadcase loadcase)
        {
            string scoreInputJson = JsonConvert.SerializeObject(scoreInput, Formatting.Indented);
            string scoreInputJsonFilePath = FileUtils.GetValidatedPathUnderRoot(loadcase.WorkingDirectory, "SesamCore_input.json");
            TryDelete.File(scoreInputJsonFilePath, 3);

            File.WriteAllText(scoreInputJsonFilePath, scoreInputJson);
            return FileUtils.GetValidatedPathUnderRoot(loadcase.WorkingDirectory, "SesamCore_input.json", true);
        }

        protected internal abstract string PrepareArgsForLocal(
            string jsonFilePath, string loadcaseDirectory, SesamCoreContext input, SesamWindLoadcase? loadcase = null);

        /// <summary>
        /// Builds the command line for a run against the local API. For example, with Debug set the
        /// result is openapi -url, then the API address, then -dbg.
        /// </summary>
        protected internal virtual string PrepareArgsForCloud(SesamCoreContext input)
        {
            string coreArgs = $"openapi -url {ScoreApiUrl}";
            if (input.Debug)
            {
                coreArgs += " -dbg";
            }

            return coreArgs;
        }

        protected abstract override string GetDisplayApplicationName();

        /// <summary>
        /// Records job status, versions, metadata, timings and the selected analysis step for this
        /// load case. Each of these writes goes to the working directory before the inputs are
        /// built.
        /// </summary>
        protected void SetJobStatusAndApplicationsUsedData(IScope scope, SesamWindLoadcase loadcase)
        {
            SetJobStatus(loadcase, scope, "");

            WriteApplicationVersionUsedToDisk(loadcase, loadcase.WorkingDirectory, GetDisplayApplicationName());
            WriteMetaDataToDisk(loadcase, true, false, true);
            WriteTimingToDisk(loadcase, loadcase.GetSimulationLength(),
                loadcase.Model.ProjectSettings.TimeStep, loadcase.Model.ProjectSettings.TimeIncrement, loadcase.Model.ProjectSettings.OutputPostProcessingTimeIncrement);
            WriteSelectedAnalysisStepForTheRunToDisk(loadcase);
            // Existing Sestra and Sesam Core entries are removed before both are written again, so
            // the applications-used data lists each tool once for this run.
            RemoveApplicationReference(loadcase, "Sestra");
            RemoveApplicationReference(loadcase, "Sesam Core");
            WriteApplicationVersionUsedToDisk(loadcase, loadcase.WorkingDirectory, "Sestra");
            WriteApplicationVersionUsedToDisk(loadcase, loadcase.WorkingDirectory, "SesamCore");
            UpdateApplicationsUsedWithSesamCoreInformation(loadcase);
            // Runs last, so an SCORE.MLG log left from an earlier run is moved aside to
            // SCORE.MLG.bak, replacing any older backup.
            RenameScoreMlgToBak(loadcase.WorkingDirectory);
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "Thrown as immediately logged and rethrown again with context")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Minor Code Smell", "S2139:Exceptions should be either logged or rethrown but not both", Justification = "Exception is expected and is not critical.")]
        private static void RenameScoreMlgToBak(string workingDirectory)
        {
            try
            {
                var scoreMlgPath = FileUtils.GetValidatedPathUnderRoot(workingDirectory, "SCORE.MLG");
                var scoreBakMlgPath = FileUtils.GetValidatedPathUnderRoot(workingDirectory, "SCORE.MLG.bak");

                if (File.Exists(scoreMlgPath)) // If the file doesn't exist, ignore the operation since there's no way around, missing mlg log is sufficient information. 
                    File.Move(scoreMlgPath, scoreBakMlgPath, true);
            }
            catch
            {
                // ignored
            }
        }

        protected static string GetHotSpotModelFilePathRelativeToWorkingDirectory(string filename, SesamWindLoadcase loadcase) =>
            GetModelFilePathRelativeToWorkingDirectory(filename, true, loadcase);

        protected static string GetScreeningModelFilePathRelativeToWorkingDirectory(string filename, SesamWindLoadcase loadcase) =>
            GetModelFilePathRelativeToWorkingDirectory(filename, false, loadcase);
        
        /// <summary>
        /// Wraps the general resolver so a missing model file is reported as a Hot Spot or
        /// Screening model file, using the name as it was passed in. An empty name still returns an
        /// empty string without error.
        /// </summary>
        private static string GetModelFilePathRelativeToWorkingDirectory(string filename, bool isHotSpotModelFile, SesamWindLoadcase loadcase)
        {
            try
            {
                return GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(filename, loadcase);
            }
            catch (FileNotFoundException)
            {
                throw new FileNotFoundException((isHotSpotModelFile ? "Hot Spot" : "Screening") + " Model file not found: " + filename);
            }
        }

        /// <summary>
        /// Resolves filename to a full path, which is relative to the process's current directory
        /// when filename is relative, and returns it relative to the working directory. A null or
        /// empty name returns an empty string, which is how an unconfigured check ends up with
        /// empty specification entries.
        /// </summary>
        protected static string GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(string filename, SesamWindLoadcase loadcase)
        {
            if (string.IsNullOrEmpty(filename)) return string.Empty;

            filename = Path.GetFullPath(filename);

            if (!File.Exists(filename))
            {
                // The error lists the files that do exist next to the missing one, falling back to
                // the project directory when the path has no directory part.
                var files = Directory.GetFiles(Path.GetDirectoryName(filename) ?? loadcase.ProjectDirectory);
                var filenameList = string.Join(", ", files.Select(Path.GetFileName));
                throw new FileNotFoundException($"File not found: '{filename}' [{filenameList}]");
            }

            return FileUtils.MakeRelativePath(loadcase.WorkingDirectory, filename, true);
        }

        /// <summary>
        /// Copies the load case's structure file into the working directory, or into a validated
        /// subdirectory of it when additionalSubDir is given. A false result from the copy helper
        /// is logged and raised as an error.
        /// </summary>
        protected void CopyFemFile(SesamWindLoadcase loadcase, string additionalSubDir = "")
        {
            string targetDirectoryPath = string.IsNullOrEmpty(additionalSubDir)
                ? loadcase.WorkingDirectory
                : FileUtils.GetValidatedPathUnderRoot(loadcase.WorkingDirectory, additionalSubDir);
            if (!ExecutionFileHelper.CopyFileToWaveWindCombinationDirectory(loadcase.StructureFilePath,
                    targetDirectoryPath, true))
            {
                LogAndThrowException("Unable to copy structure file to " + (targetDirectoryPath ?? "null"), loadcase.WorkingDirectory,
                    GetDisplayApplicationName(), nameof(CopyFemFile));
            }
        }
    }
}
