/*
 * Runs Sesam Core fatigue post-processing for one wind load case. PreExecute checks the
 * application version and writes version, metadata, timing and analysis-step records. It then
 * validates the load case, copies the FEM file and requires both SesamCoreInput and the SIN
 * results interface file. Finally it creates the hot-spot and screening journal files and passes a
 * FatigueAnalysisSpecification of paths relative to the working directory to
 * PrepareSesamCoreRunSpecification. PrepareArgsForLocal and PrepareArgsForCloud build the fatigue
 * command lines from the input's flags.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using MELVENIX.Sesam.Core.Messages;
using GALDALOR.Sesam.Wind.ExecutionModel.Contexts;
using MELVENIX.Sesam.Wind.Logger;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Sesam.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.String;
using SesamWindModel;

namespace GALDALOR.Sesam.Wind.ExecutionModel.Tasks.SesamCore
{
    public class SesamCorePostprocessingTask : SesamCoreBaseTask
    {
        public const string ApplicationDisplayName = "Sesam Core";

        protected override string GetDisplayApplicationName()
        {
            return ApplicationDisplayName;
        }

        public SesamCorePostprocessingTask()
        {
            Name = "Run Sesam Core Postprocessing";
        }

        /// <summary>
        /// Contexts other than a load case are ignored, and any exception in the steps below is
        /// passed to LogAndThrowException with the working directory.
        /// </summary>
        protected override void PreExecute(IScope scope, object context)
        {
            base.PreExecute(scope, context);

            if (context is not SesamWindLoadcase loadcase)
            {
                return;
            }

            try
            {
                if (!AppVersionExists(Application, MinimumVersionOfSesamCore, loadcase))
                {
                    LogAndThrowException(Application + " 4.1.0 is needed.", loadcase.WorkingDirectory, Application, "");
                }

                SetJobStatus(loadcase, scope, "");
                WriteApplicationVersionUsedToDisk(loadcase, loadcase.WorkingDirectory, GetDisplayApplicationName());
                WriteMetaDataToDisk(loadcase, true, false, true);
                WriteTimingToDisk(loadcase, loadcase.GetSimulationLength(), loadcase.Model.ProjectSettings.TimeStep, loadcase.Model.ProjectSettings.TimeIncrement, loadcase.Model.ProjectSettings.OutputPostProcessingTimeIncrement);
                WriteSelectedAnalysisStepForTheRunToDisk(loadcase);
                RemoveApplicationReference(loadcase, "Sestra + Sesam Core");
                loadcase.Combination.JobStatus = scope.Status;
                ValidateLoadCase(loadcase);

                CopyFemFile(loadcase, "");

                var sesamCoreInput = loadcase.SesamCoreInput;
                if (sesamCoreInput == null)
                {
                    LogAndThrowException("Sesam Core input file not found.", loadcase.WorkingDirectory,
                        GetDisplayApplicationName());
                    return;
                }

                // The results interface file name is derived from the structure file name, and
                // that file must already exist in the working directory.
                var resultsIntefaceFile =
                    FileNames.GetResultsInterfaceFile(loadcase.Model.ProjectSettings.StructureFile);
                if (!File.Exists(Path.Combine(loadcase.WorkingDirectory, resultsIntefaceFile)))
                {
                    LogAndThrowException($"The required SIN results file {resultsIntefaceFile} does not exist.",
                        loadcase.WorkingDirectory, GetDisplayApplicationName());
                }

                var hotSpotCommandFile = CreateJnlFile(loadcase, sesamCoreInput.HotSpotCheckInput?.CommandFilePath);
                var screeningCommandFile = CreateJnlFile(loadcase, sesamCoreInput.ScreeningCheckInput?.CommandFilePath);
                // A check whose input is missing contributes a null path to the matching
                // CreateJnlFile and model-path helper.
                var analysisSpecification = new FatigueAnalysisSpecification
                {
                    HotSpotCommandFile = GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(hotSpotCommandFile, loadcase),
                    HotSpotModelFile = GetHotSpotModelFilePathRelativeToWorkingDirectory(sesamCoreInput.HotSpotCheckInput?.ModelFilePath, loadcase),
                    ScreeningCommandFile = GetPathRelativeToWorkingDirectoryAndCheckIfFileExists(screeningCommandFile, loadcase),
                    ScreeningModelFile = GetScreeningModelFilePathRelativeToWorkingDirectory(sesamCoreInput.ScreeningCheckInput?.ModelFilePath, loadcase),
                    ModelFile = Path.GetFileName(loadcase.StructureFilePath),
                    ResultsInterfaceFile = resultsIntefaceFile,
                };
                UpdateApplicationsUsedWithSesamCoreInformation(loadcase);
                PrepareSesamCoreRunSpecification(sesamCoreInput, analysisSpecification, loadcase);
            }
            catch (Exception e)
            {
                LogAndThrowException(e, loadcase.WorkingDirectory, GetDisplayApplicationName());
            }
        }

        /// <summary>
        /// Flags are appended in a fixed order, followed by ExtraCmdLineArgs and a final "full".
        /// For example, RunHotSpotsCheck and Debug with empty extra arguments give fatigue -p -i
        /// "x" -wd "y" -hs -dbg  full, with two spaces before "full".
        /// </summary>
        protected internal override string PrepareArgsForLocal(string jsonFilePath, string loadcaseDirectory, SesamCoreContext input,
            SesamWindLoadcase? loadcase = null)
        {
            var args =
                $"fatigue -p -i \"{jsonFilePath}\" -wd \"{loadcaseDirectory}\"";
            if (input.RunHotSpotsCheck)
            {
                args += " -hs";
            }

            if (input.RunScreeningCheck)
            {
                args += " -s";
            }

            if (input.Debug)
            {
                args += " -dbg";
            }

            args += $" {input.ExtraCmdLineArgs}";
            args += " full";
            return args;
        }

        /// <summary>
        /// Appends -p, the same flag the local command line starts with, to whatever the base class
        /// returns for cloud runs.
        /// </summary>
        protected internal override string PrepareArgsForCloud(SesamCoreContext input)
        {
            return base.PrepareArgsForCloud(input) + " -p";
        }
    }
}
