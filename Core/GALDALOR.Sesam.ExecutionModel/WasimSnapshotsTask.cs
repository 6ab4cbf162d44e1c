/*
 * Prepares the Wasim_Snapshots run for one load case, using the same lock and error reporting as
 * the setup task. PreExecute writes job status, version, timing and the selected analysis step,
 * then clears this task's earlier input and listing files. It then builds Wasim_snapshots.inp from
 * the timing window returned by GetTimingParameters and sets it as the command-line argument.
 * Unlike the setup task, it copies no SSG file, writes no metadata or model sizes, and has no
 * extra output patterns to clear.
 */
using GALDALOR.Sesam.Commons.ExecutionModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using System.Xml.Serialization;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.NewDataMerger.Wind;
using GALDALOR.Sesam.Wind.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Contexts;
using GALDALOR.Sesam.Wind.ExecutionModel.Tasks;
using GALDALOR.Sesam.Wind.ExecutionModel.Tasks.Wasim;
using System.Threading.Tasks;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using System.Threading;
using MELVENIX.Sesam.Wind.InputCreator;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;


namespace GALDALOR.Sesam.ExecutionModel
{
    /// <summary>
    ///     Task to perform Wasim snapshots analysis.
    /// </summary>
    public class WasimSnapshotsTask : WasimTaskBase
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        public WasimSnapshotsTask()
        {
            Application = "Wasim";
            DefaultExecutableName = "Wasim_Snapshots";
            ExpectedReturnCode = 0;
            Name = "Run Wasim_Snapshots";
            postExecuteVerificationFiles = new List<string> { "Wasim_snapshots.lis" };
            // The list is empty, so the pattern step of the deletion helper adds no files.
            filePatternsOfOutputFilesOfThisTask = new List<string>
                                                  {
                                                  };
        }

        public void PreExecute(object context)
        {
            // This public overload uses the ambient Scope.Current, so callers need not supply a
            // scope.
            PreExecute(Scope.Current, context);
        }

        protected override void PreExecute(IScope scope, object context)
        {
            if (Log.IsDebugEnabled)
                Log.Debug("PreExecute");
            // Preparation runs inside the lock, so calls locking the same object cannot interleave
            // their writes to disk.
            lock (ThisLock)
            {
                var lc = ExecutionFileHelper.GetLc(context);

                try
                {
                    SetJobStatus(lc, scope);
                    WriteApplicationVersionUsedToDisk(lc, lc.WorkingDirectory, DefaultExecutableName);
                    WriteTimingToDisk(lc,
                                      lc.GetSimulationLength(),
                                      lc.Model.ProjectSettings.TimeStep,
                                      lc.Model.ProjectSettings.TimeIncrement,
                                      lc.Model.ProjectSettings.OutputPostProcessingTimeIncrement);
                    WriteSelectedAnalysisStepForTheRunToDisk(lc);
                    // Deletion must run before the input file is created, because
                    // Wasim_snapshots.inp is among the files it removes.
                    DeletePreviouslyGeneratedOutputIfExists(lc);

                    var inputFile = new WasimInputFile(lc.ProjectDirectory, lc.WorkingDirectory, "Wasim_snapshots.inp");
                    // The true argument is passed to GetTimingParameters, and the returned tuple
                    // is split into start, end, step and load-case count.
                    var (startTime, endTime, timeStep, numberOfLoadCases) = GetTimingParameters(lc, true);
                    // The snapshot input names Wasim_solve.inp as its solve input and uses the
                    // shared snapshot file prefix for the output names.
                    inputFile.CreateSnapshotsInputFile("Wasim_solve.inp", WasimSnapshotFilePrefix, startTime, endTime, timeStep, numberOfLoadCases);

                    SetCommandLineArgumentsForLoadCase(lc, "Wasim_snapshots.inp");
                }
                catch (Exception ex)
                {
                    LogAndThrowException(ex, workingDirectory: lc.WorkingDirectory, applicationName: DefaultExecutableName, taskInformation: nameof(PreExecute));
                }
            }
        }

        #region Private method(s)

        /// <summary>
        ///     Deletes previously created output from WASIM in case the program is run multiple times from the same output directory.
        /// </summary>
        /// <param name="lc"></param>
        private void DeletePreviouslyGeneratedOutputIfExists(SesamWindLoadcase lc)
        {
            if (Log.IsDebugEnabled)
                Log.Debug("DeletePreviouslyGeneratedOutputIfExists");
            // Makes up to ten attempts with a forced collection and a half-second pause between
            // them. After ten failures the loop ends without throwing.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    List<string> filesToDelete = new List<string>();
                    // Use ToList to materialize the results and relinquish the file handle.
                    filesToDelete.AddRange(Directory.GetFiles(lc.WorkingDirectory, "Wasim_snapshots.inp").ToList());
                    filesToDelete.AddRange(Directory.GetFiles(lc.WorkingDirectory, "Wasim_snapshots.lis").ToList());
                    foreach (var f in filePatternsOfOutputFilesOfThisTask)
                    {
                        filesToDelete.AddRange(Directory.GetFiles(lc.WorkingDirectory, f).ToList());
                    }
                    foreach (var f in filesToDelete)
                    {
                        FileUtils.DeleteFileIfExists(f);
                    }
                }
                catch (Exception e)
                {
                    Log.Error("DeletePreviouslyGeneratedOutputIfExists failed, will do garbage collection and retry. Exception: ",e);
                    GC.Collect();
                    // Waiting for finalizers lets abandoned file objects release their handles
                    // before the retry.
                    GC.WaitForPendingFinalizers();
                    Thread.Sleep(TimeSpan.FromSeconds(.5));
                    continue;
                }
                break;
            }
        }

        #endregion
    }
}
