/*
 * Merges interface load or interface displacement data into the structural load files of a load
 * case and stores the resulting Sestra input file name on it. PreExecute sets the status and
 * checks input data. ExecuteTask writes metadata (only when Wajac is not run), version and
 * analysis-step records, then resolves and validates the interface file under the project
 * directory and unzips it when needed. It deletes earlier merge output, copies the structure file
 * for displacement-controlled analysis, and runs the operator built by WindOperatorFactory.
 * Afterwards it removes any unpacked temporary file and records the Sestra input file. Errors go
 * through LogAndThrowException.
 */
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.NewDataMerger;
using MELVENIX.Sesam.Wind.NewDataMerger.Wind;
using GALDALOR.Sesam.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using System;
using System.IO;
using System.Linq;

namespace GALDALOR.Sesam.Wind.ExecutionModel
{
    public class WindMergeTask : SesamExecutableTask<SesamWindLoadcase>
    {
        /// <summary>
        /// Fixed name for a file extracted from a zip; ExecuteTask deletes a file with this name
        /// once the merge has succeeded.
        /// </summary>
        public const string UnpackedInterfaceFile = "upacked.interface";
        public WindMergeTask()
        {
            Name = "Merge wind data";
        }

        /// <summary>
        /// Created with a fixed logger name rather than from the type.
        /// </summary>
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger("InterfaceLoadsTask");

        private const string ExplicitlyGivenApplicationName = "Interface Loads Merge";

        protected override void PreExecute(IScope scope, object context)
        {
            var lc = ExecutionFileHelper.GetLc(context);
            SetJobStatus(lc, scope);

            // makes files available for execution at target PC
            CheckUpdateInputData(lc);
        }

        private static void SetJobStatus(SesamWindLoadcase lc, IScope scope)
        {
            if (lc.Combination != null)
            {
                scope.Status = "Processing in WindMerge";
                lc.Combination.JobStatus = "Processing in WindMerge";
            }
        }

        protected override void ExecuteTask(IScope scope, SesamWindLoadcase lc)
        {
            //When running WAJAC, metadata is written in the Wajac task, when not we write them here
            if (!lc.RunWajac)
                WriteMetaDataToDisk(lc, true, false, true);

            WriteApplicationVersionUsedToDisk(lc, lc.WorkingDirectory, ExplicitlyGivenApplicationName);

            // write used analysis step for the run
            WriteSelectedAnalysisStepForTheRunToDisk(lc);

            // Displacement-controlled analysis works from the displacement file and its rotation;
            // force-controlled analysis uses the wind input file and wind rotation.
            var interfaceFileToWorkWith = lc.Model.ProjectSettings.DisplacementControlledAnalysis
                    ? lc.Combination.InterfaceDisplacementFile : lc.Combination.WindInputFile;

            // An empty name gives a null path, so the check below reports "No ... specified"
            // rather than a missing file.
            var interfaceFilePath = !string.IsNullOrEmpty(interfaceFileToWorkWith)
                ? FileUtils.GetValidatedPathUnderRoot(lc.ProjectDirectory, interfaceFileToWorkWith)
                : null;

            // chech of interface file input selection status and pass exception if interface file found as null or empty.
            if (string.IsNullOrEmpty(interfaceFilePath) || !File.Exists(interfaceFilePath))
            {
                var str = lc.Model.ProjectSettings.DisplacementControlledAnalysis ? "Interface Displacement file"
                    : "Interface file";
                // Example: in displacement-controlled mode with "a.interfaceDisp" missing, the
                // message is 'Interface Displacement file "a.interfaceDisp" does not exist'; with
                // no name in force mode it is "No Interface file specified.".
                var message = !string.IsNullOrEmpty(interfaceFileToWorkWith) ?  str + " \"" + interfaceFileToWorkWith + "\" does not exist" : "No " + str + " specified.";
                Log.Error(message);
                LogAndThrowException(message, lc.WorkingDirectory, ExplicitlyGivenApplicationName);
            }

            // For a zip, the path is replaced by the extracted file in the working directory.
            interfaceFilePath = UnzipInterfaceFileIfTheFileIsZipped(lc, interfaceFilePath);

            // Only the file name of the L file found in the working directory is used as the merge
            // prefix.
            var mergedPrefix = Path.GetFileName(ExecutionFileHelper.FindWajacOutputLFile(lc.StructureFileName, lc.WorkingDirectory));

            // Delete old merge output files
            DeletePreviouslyGeneratedOutputIfExists(lc.WorkingDirectory, Path.GetFileName(lc.StructureFilePath), lc.WindMergeData.FemFileNumber, ExplicitlyGivenApplicationName);
            var inpStructureFile = lc.StructureFilePath;
            // In displacement-controlled mode the structure file is copied into the working folder
            // and that copy is passed to the merge instead of the original.
            if (lc.Model.ProjectSettings.DisplacementControlledAnalysis)
            {
                if (!ExecutionFileHelper.CopyStructureFileToWaveWindCombinationDirectory(lc, false))
                    LogAndThrowException($"Unable to copy structure file to {lc.WorkingDirectory ?? "null"}", lc.WorkingDirectory, ExplicitlyGivenApplicationName, nameof(ExecuteTask));
                inpStructureFile = lc.StructureFileNameInWorkingFolderFullPath;
            }

            var analysisType = lc.Model.ProjectSettings.DisplacementControlledAnalysis
                ? "Displacement controlled analysis" : "Force controlled analysis";
            var windDataRotation = lc.Model.ProjectSettings.DisplacementControlledAnalysis ? lc.Combination.InterfaceDisplacementRotation : lc.Combination.WindDataRotation;
            Log.Info(FormattableString.Invariant($"Start Interface Loads Generation - WajacPrefix: {mergedPrefix}, workingDirectory: {lc.WorkingDirectory}, windLoadInternalNode: {lc.WindMergeData.InterfaceNodeInternalNodeNumber}, {analysisType}, windFile: {interfaceFilePath}, increment: {lc.Model.ProjectSettings.TimeIncrement}, windDirection: {windDataRotation}, nodeIdsInWindFile: {lc.Model.ProjectSettings.UseWindMultipleLoadPoints}"));
            // Evaluated before the build because it scans the working directory for files carrying
            // the merged prefix.
            var shallBnbcdForInterfacePointsBeChecked = ShallBnbcdForInterfacePointsBeChecked(lc.RunWajac, lc.WorkingDirectory, mergedPrefix);
            // Deconstructs the operator's tuple result; when success is false, msg becomes the
            // thrown message.
            var (success, sestraInputFile, msg) = WindOperatorFactory.Build(mergedPrefix, lc.WorkingDirectory, lc.WindMergeData.InterfaceNodeExternalNodeNumber,
                                            lc.Model.ProjectSettings.DisplacementControlledAnalysis,
                                            interfaceFilePath, null, lc.Model.ProjectSettings.TimeIncrement,
                                            windDataRotation, lc.WajacContext.SeastateSimlength, inpStructureFile, shallBnbcdForInterfacePointsBeChecked,
                                            lc.Model.ProjectSettings.UseWindMultipleLoadPoints, false, false, lc.UseMultipleLoadsFiles).Execute();
            if (!success)
                LogAndThrowException(msg, lc.WorkingDirectory, ExplicitlyGivenApplicationName);

            // Only a file named exactly like the extraction target is deleted, so a user's own
            // interface file is kept.
            if (Path.GetFileName(interfaceFilePath) == UnpackedInterfaceFile)
            {
                FileUtils.DeleteFileIfExists(interfaceFilePath);
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug("__Setting SestraInputFile to: " + sestraInputFile);
            }
            // Replaces whatever Sestra input file the load case held with the one the merge
            // produced.
            lc.SestraInputFile = sestraInputFile;

            scope.Progress = 1;
            scope.Status = "Wind Merge completed";
            scope.Update();

            // Reached only when every step above succeeded, so a failed merge gets no end time.
            WriteApplicationVersionUsedEndDateTimeToDisk(lc.WorkingDirectory, ExplicitlyGivenApplicationName);
        }

        public static string UnzipInterfaceFileIfTheFileIsZipped(SesamWindLoadcase lc, string interfaceFilePath)
        {
            // The extension test is case-insensitive, so ".ZIP" is also unpacked; a null path
            // yields a null extension and is returned unchanged.
            if (Path.GetExtension(interfaceFilePath)?.ToLowerInvariant() == ".zip")
            {
                string unzippedFile = null;
                try
                {
                    // Unzip and use unzipped interface file
                    interfaceFilePath = MELVENIX.Sesam.Wind.NewDataMerger.Helpers.UnzipIfTheFileIsZippedAndCopyItToTheWorkingFolder(lc.WorkingDirectory, interfaceFilePath, UnpackedInterfaceFile, ref unzippedFile);
                    // An empty extracted name means nothing was unpacked, which is reported as an
                    // empty zip.
                    if (string.IsNullOrEmpty(unzippedFile))
                    {
                        throw new WindDataException("The zip-file is empty");
                    }
                }
                catch (Exception e)
                {
                    // A WindDataException reports only its message; any other exception reports
                    // its full ToString, including the stack trace.
                    LogAndThrowException((e.GetType() == typeof(WindDataException)) ? e.Message : e.ToString(), lc.WorkingDirectory, ExplicitlyGivenApplicationName);
                }

                // These extension checks are case-sensitive: "loads.INTERFACE" or
                // "loads.InterfaceDisp" is rejected.
                if (lc.Model.ProjectSettings.DisplacementControlledAnalysis)
                {
                    if (Path.GetExtension(unzippedFile) != ".interfaceDisp")
                    {
                        LogAndThrowException("The zip-file must contain an Interface Displacement file with extension .interfaceDisp", lc.WorkingDirectory, ExplicitlyGivenApplicationName);
                    }
                }
                else if (Path.GetExtension(unzippedFile) != ".interface" && Path.GetExtension(unzippedFile) != ".wind")
                {
                    LogAndThrowException("The zip-file must contain an Interface Load file with extension .interface or .wind", lc.WorkingDirectory, ExplicitlyGivenApplicationName);
                }
            }

            return interfaceFilePath;
        }

        /// <summary>
        /// Returns true when Wajac runs. Otherwise it returns true only if no file name in the
        /// directory contains the merged prefix. It returns false for an empty directory name or
        /// any exception, which is logged as a warning. SingleOrDefault throws when two files
        /// match, so two matches give false, and an empty prefix matches every file.
        /// </summary>
        private static bool ShallBnbcdForInterfacePointsBeChecked(bool runWajac, string dlcDirectory, string mergedPrefix)
        {
            if (runWajac)
                return true;

            if (string.IsNullOrEmpty(dlcDirectory))
                return false;

            try
            {
                var fileNames = Directory.GetFiles(dlcDirectory);
                var fileName = fileNames.SingleOrDefault(f => Path.GetFileName(f).Contains(mergedPrefix));
                return string.IsNullOrEmpty(fileName);
            }
            catch (Exception exc)
            {
                Log.Warn(exc);
                return false;
            }
        }

        /// <summary>
        /// Removes both the L and S merge outputs for the given FEM file and number; any failure is
        /// rethrown through LogAndThrowException.
        /// </summary>
        internal static void DeletePreviouslyGeneratedOutputIfExists(string workingDirectory, string femFileName, int femFileNumber, string applicationName)
        {
            if (Log.IsDebugEnabled)
                Log.Debug(nameof(DeletePreviouslyGeneratedOutputIfExists));
            try
            {
                FileUtils.DeleteFileIfExists(Path.Combine(workingDirectory, FileNames.GetMergeOutputL(femFileName, femFileNumber)));
                FileUtils.DeleteFileIfExists(Path.Combine(workingDirectory, FileNames.GetMergeOutputS(femFileName, femFileNumber)));
            }
            catch (Exception exc)
            {
                LogAndThrowException(exc, workingDirectory, applicationName);
            }
        }
    }

}
