/*
 * Prepares the working directory and input file for the Wasim_Setup run of one load case.
 * PreExecute holds ThisLock throughout. It copies the project's SSG file into the working
 * directory and resolves any Bladed or SIMA input paths. It then writes job status, version,
 * metadata, model size, timing and the analysis step to disk, clears earlier output, writes
 * Wasim_setup.inp and sets it as the command-line argument. Node and element counts come from the
 * structure file, and the wave component count from the Bladed or SIMA files.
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
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.Wind.Helpers.FEMFile;
using GALDALOR.Sesam.Wind.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Contexts;
using GALDALOR.Sesam.Wind.ExecutionModel.Tasks;
using GALDALOR.Sesam.Wind.ExecutionModel.Tasks.Wasim;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using MELVENIX.Sesam.Wind.Entitlement;
using MELVENIX.Sesam.Wind.Bladed.LoadFileConverter;
using System.Threading;
using MELVENIX.Sesam.Wind.InputCreator;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using MELVENIX.Sesam.Wind.ModifyInputFiles;


namespace GALDALOR.Sesam.ExecutionModel
{
    /// <summary>
    ///     Wasim set-up task.
    /// </summary>
    public class WasimSetupTask : WasimTaskBase
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        public WasimSetupTask()
        {
            Application = "Wasim";
            DefaultExecutableName = "Wasim_Setup";
            ExpectedReturnCode = 0;
            Name = "Run Wasim_Setup";
            // Wasim_setup.lis is the file checked after the run. The two patterns are also used by
            // the deletion helper. In Directory.GetFiles, a trailing "?" matches zero or one
            // character, so "a.jou" and "a.jou1" both match.
            postExecuteVerificationFiles = new List<string> { "Wasim_setup.lis" };
            filePatternsOfOutputFilesOfThisTask = new List<string>
                                                  {
                                                      "*.jou?", // from nml
                                                      "setup_nml.log?", // from nml
                                                  };
        }

        /// <summary>
        /// This public overload lets callers run the setup with the ambient Scope.Current instead
        /// of supplying a scope.
        /// </summary>
        public void PreExecute(object context)
        {
            PreExecute(Scope.Current, context);
        }

        protected override void PreExecute(IScope scope, object context)
        {
            if (Log.IsDebugEnabled)
                Log.Debug("PreExecute");
            // All preparation runs inside the lock, so calls locking the same object cannot
            // interleave their writes to disk.
            lock (ThisLock)
            {
                var lc = ExecutionFileHelper.GetLc(context);

                try
                {
                    // The SSG setting is resolved under the project directory before copying.
                    // Overwrite is true so a copy from an earlier run is replaced. A false return
                    // becomes an exception, with "null" shown if there is no working directory.
                    var ssgInputFile = FileUtils.GetValidatedPathUnderRoot(lc.ProjectDirectory, lc.Model.ProjectSettings.WasimSsgFile);
                    if (!ExecutionFileHelper.CopyFileToWaveWindCombinationDirectory(ssgInputFile, lc.WorkingDirectory, overwrite: true))
                    {
                        LogAndThrowException($"Unable to copy '{ssgInputFile}' to {lc.WorkingDirectory ?? "null"}",
                                             workingDirectory: lc.WorkingDirectory,
                                             applicationName: DefaultExecutableName ?? Application,
                                             taskInformation: nameof(PreExecute));
                    }

                    // The input file is written with the project-relative setting as stored, not
                    // the resolved absolute path used for the copy.
                    var ssgInputFileRelativePath = lc.Model.ProjectSettings.WasimSsgFile;

                    // The seven paths start null and are filled by ref in the next call. The sea
                    // file path and the two SIMA paths feed the wave component count below.
                    string bladedGlobalCoordinateSystemTowerShadowCorrectionResultsFileName = null;
                    string bladedBladeLoadsInBladeOrientationResultsFileName = null;
                    string bladedSeaFilePath = null;
                    string simaWaveRecordFilePath = null;
                    string simaWaveComponentsFilePath = null;
                    string bladedBladeLoadsInHubOrientationResultsFileName = null;
                    string bladedHubAndTowerResultsFileName = null;
                    PrepareBladedOrSimaInputFilePaths(lc,
                                                      ref bladedGlobalCoordinateSystemTowerShadowCorrectionResultsFileName,
                                                      ref bladedBladeLoadsInBladeOrientationResultsFileName,
                                                      ref bladedSeaFilePath,
                                                      ref simaWaveRecordFilePath,
                                                      ref simaWaveComponentsFilePath,
                                                      ref bladedBladeLoadsInHubOrientationResultsFileName,
                                                      ref bladedHubAndTowerResultsFileName);
                    SetJobStatus(lc, scope);
                    DeleteXmlFileStoringExecutionInformation(lc);
                    WriteApplicationVersionUsedToDisk(lc, lc.WorkingDirectory, DefaultExecutableName);
                    // Passes true together with hasWaveData false and hasCurrentData true,
                    // describing the run's data in the metadata written to disk.
                    WriteMetaDataToDisk(lc, true, hasWaveData: false, hasCurrentData: true);
                    // The count comes back as a string and is handed unchanged to
                    // WriteModelDataToDisk.
                    var numberOfWaveComponents = NumberOfWaveComponentsFromBladedOrSimaFile(lc.WorkingDirectory,
                                                                                            lc.ProjectDirectory,
                                                                                            bladedSeaFilePath,
                                                                                            simaWaveRecordFilePath,
                                                                                            simaWaveComponentsFilePath);
                    // The structure file path is validated and read twice, once to count nodes and
                    // once to count elements. The literal 0 sits between the element count and the
                    // wave component count.
                    WriteModelDataToDisk(lc,
                                         Nodes.GetNumberOfNodesInModel(FileUtils.GetValidatedPathUnderRoot(lc.ProjectDirectory,
                                                                                                           lc.Model.ProjectSettings.StructureFile)),
                                         Beams.GetNumberOfElementsInModel(FileUtils.GetValidatedPathUnderRoot(lc.ProjectDirectory,
                                                                                                              lc.Model.ProjectSettings.StructureFile)),
                                         0,
                                         numberOfWaveComponents);
                    WriteTimingToDisk(lc,
                                      lc.GetSimulationLength(),
                                      lc.Model.ProjectSettings.TimeStep,
                                      lc.Model.ProjectSettings.TimeIncrement,
                                      lc.Model.ProjectSettings.OutputPostProcessingTimeIncrement);
                    WriteSelectedAnalysisStepForTheRunToDisk(lc);
                    // Deletion covers only Wasim_setup.lis and the two output patterns, so the SSG
                    // copy made above is kept.
                    DeletePreviouslyGeneratedOutputIfExists(lc);

                    // Gravity is passed negated, and the water depth is the project depth plus the
                    // combination's depth difference. For example, gravity 9.81 with depth 30 and
                    // difference 2 gives -9.81 and 32.
                    new WasimInputFile(lc.ProjectDirectory, lc.WorkingDirectory, "Wasim_setup.inp").CreateSetupInputFile(ssgInputFileRelativePath,
                                                                                                                        "Wasim",
                                                                                                                        -lc.Model.ProjectSettings.Gravity,
                                                                                                                        lc.Model.ProjectSettings.Depth +
                                                                                                                        lc.Combination.WaterDepthDifference);

                    // The generated input file name becomes the argument of the executable's
                    // command line.
                    SetCommandLineArgumentsForLoadCase(lc, "Wasim_setup.inp");
                }
                catch (Exception ex)
                {
                    LogAndThrowException(ex, workingDirectory: lc.WorkingDirectory, applicationName: DefaultExecutableName, taskInformation: nameof(PreExecute));
                }
            }
        }

        /// <summary>
        /// A thin wrapper that moves the project directory, named trustedRoot here, to the last
        /// position expected by the parser. It returns the component count as text.
        /// </summary>
        internal static string NumberOfWaveComponentsFromBladedOrSimaFile(string loadcaseWorkingDirectory, string trustedRoot,
                                                                          string relativeBladedSeaFilePath, string relativeSimaWaveElevationFilePath, string relativeSimaWaveComponentsFilePath)
        {
            return Parse.GetNumberOfWaveComponentsFromBladedOrSimaFile(loadcaseWorkingDirectory,
                                                                       relativeBladedSeaFilePath,
                                                                       relativeSimaWaveElevationFilePath,
                                                                       relativeSimaWaveComponentsFilePath,
                                                                       trustedRoot);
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
            // Makes up to ten attempts. If all ten fail, the loop ends without throwing, leaving
            // any remaining files in place.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    List<string> filesToDelete = new List<string>();
                    // Use ToList to materialize the results and relinquish the file handle.
                    filesToDelete.AddRange(Directory.GetFiles(lc.WorkingDirectory, "Wasim_setup.lis").ToList());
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
                    // Forcing a collection and waiting for finalizers lets abandoned file objects
                    // close their handles before the half-second pause and the next attempt.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    Thread.Sleep(TimeSpan.FromSeconds(.5));
                    continue;
                }
                // This is reached only after a pass in which nothing threw.
                break;
            }
        }

        #endregion
    }
}
