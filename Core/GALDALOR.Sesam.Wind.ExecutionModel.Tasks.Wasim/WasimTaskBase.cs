/*
 * Shared base for tasks that run Wasim on a wind load case. It builds the Wasim command line,
 * turns Bladed or SIMA coupled-analysis result locations into paths relative to the working
 * directory, and checks results once the run ends. Derived tasks fill postExecuteVerificationFiles
 * and filePatternsOfOutputFilesOfThisTask before PostExecute runs. PostExecute passes the first
 * list to an error-text check and the second to a file-existence check, and any failure goes
 * through LogAndThrowException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MELVENIX.Sesam.Wind.Helpers.File;
using GALDALOR.Sesam.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace GALDALOR.Sesam.Wind.ExecutionModel.Tasks.Wasim
{
    public abstract class WasimTaskBase : SesamExecutableTask<SesamWindLoadcase>
    {

        protected const string WasimSnapshotFilePrefix = "Wasim_snap";
        /// <summary>
        /// Used as the exception message when the project's coupled analysis type is neither BLADED
        /// nor SIMA.
        /// </summary>
        internal const string NonSupportedCoupledAnalysisTypeErrorMessage = "Non-supported coupled analysis type";

        /// <summary>
        /// Files that PostExecute checks for error text after the run; derived tasks add to this
        /// list.
        /// </summary>
        protected List<string> postExecuteVerificationFiles = new List<string>();
        /// <summary>
        /// File patterns that PostExecute requires to match existing output files after the run.
        /// </summary>
        protected List<string> filePatternsOfOutputFilesOfThisTask = new List<string>();

        /// <summary>
        /// Set up the command lines for wasim execution
        /// </summary>
        internal static void SetCommandLineArgumentsForLoadCase(SesamWindLoadcase lc, string inputFileName)
        {
            // Directory and extension are dropped: "C:\work\case1.inp" gives "/interface=line
            // /input=case1", so the name only resolves relative to the process's working
            // directory.
            lc.Arguments = "/interface=line /input=" + Path.GetFileNameWithoutExtension(inputFileName);
        }

        /// <summary>
        /// Get a relative path usable from within Wasim from one or more Bladed or Sima input file path. 
        /// Note that this must have been done by updating the combination before calling this method. In that way 
        /// relocating the project to another machine should not be a problem.
        /// </summary>
        internal static void PrepareBladedOrSimaInputFilePaths(SesamWindLoadcase lc, ref string bladedRelativeResultPrefix, ref string bladedPositionsFile, ref string bladedSeaFile, ref string simaWaveElevFile, ref string simaWaveCompFile, ref string simaMotionFile, ref string simaForceFile)
        {
            // The parameters are ref, so only those for the active type are assigned: BLADED
            // leaves all four SIMA values as the caller passed them, and SIMA leaves the three
            // Bladed values unchanged.
            switch (lc.Model.ProjectSettings.CoupledAnalysisType)
            {
                case SesamWindModel.CoupledAnalysisType.BLADED:
                {
                    var fullPathToWhereBladedOutputFilesAre =
                        lc.Combination.BladedOutputFilesFolder;
                    var projectFullPathToWhereBladedOutputFilesAre =
                        FileUtils.GetValidatedPathUnderRoot(lc.ProjectDirectory, fullPathToWhereBladedOutputFilesAre);
                    var relativePath = FileUtils.MakeRelativePath(lc.WorkingDirectory,
                        projectFullPathToWhereBladedOutputFilesAre, true);
                    var resultName = lc.Combination.BladedOutputFilesName;
                    // Example: relativePath "..\bladed" and name "run1" give prefix
                    // "..\bladed\run1", positions "..\bladed\run1.POS" and sea
                    // "..\bladed\run1.SEA".
                    bladedRelativeResultPrefix = Path.Combine(relativePath, resultName);
                    bladedPositionsFile = Path.Combine(relativePath, resultName + ".POS");
                    bladedSeaFile = Path.Combine(relativePath, resultName + ".SEA");
                }
                    break;

                case SesamWindModel.CoupledAnalysisType.SIMA:
                {
                    var fullPathToWhereSimaOutputFilesAre =
                        lc.Combination.SimaOutputFilesFolder;
                    var projectFullPathToWhereSimaOutputFilesAre =
                        FileUtils.GetValidatedPathUnderRoot(lc.ProjectDirectory, fullPathToWhereSimaOutputFilesAre);
                    var relativePath = FileUtils.MakeRelativePath(lc.WorkingDirectory,
                        projectFullPathToWhereSimaOutputFilesAre, true);
                    var resultName = lc.Combination.SimaOutputFilesName;
                    // Exactly one wave source is set: either the ".wave" elevation file or the
                    // ".wavecomponents" file, with the other set to null.
                    if (lc.Model.ProjectSettings.WasimSolveSimaUseWaveElevationFile)
                    {
                        simaWaveElevFile = Path.Combine(relativePath, resultName + ".wave");
                        simaWaveCompFile = null;
                    }
                    else
                    {
                        simaWaveElevFile = null;
                        simaWaveCompFile = Path.Combine(relativePath, resultName + ".wavecomponents");
                    }

                    simaMotionFile = Path.Combine(relativePath, resultName + ".motion");
                    simaForceFile =  Path.Combine(relativePath, resultName + ".force");
                    }
                    break;
                // NONE and any other value throw ArgumentOutOfRangeException with lc as the
                // parameter name.
                case SesamWindModel.CoupledAnalysisType.NONE:
                default:
                    throw new ArgumentOutOfRangeException(nameof(lc), NonSupportedCoupledAnalysisTypeErrorMessage);
            }
        }
        /// <summary>
        /// Static, so a single lock object is shared across all instances of every derived task
        /// type.
        /// </summary>
        protected static readonly object ThisLock = new object();

        protected override void PostExecute(IScope scope, object context)
        {
            var lc = ExecutionFileHelper.GetLc(context);
            // The status is updated before verification, so it is set even when a check below
            // throws.
            SetJobStatus(lc, scope);

            // The end time is written before the checks, so it is recorded even for a run whose
            // output fails verification.
            WriteApplicationVersionUsedEndDateTimeToDisk(lc.WorkingDirectory, DefaultExecutableName);

            try
            {
                // The error-text check runs first; if it throws, the existence check is never
                // reached.
                ExecutionFileHelper.CheckTheseFilesForErrorAndThrowExceptionWhenErrorTextFound(lc, postExecuteVerificationFiles);
                ExecutionFileHelper.CheckTheseFilePatternsForExistenceAndThrowExceptionWhenFileNotFound(lc, filePatternsOfOutputFilesOfThisTask);
            }
            catch (Exception exc)
            {
                LogAndThrowException(exc, lc.WorkingDirectory, DefaultExecutableName, nameof(PostExecute));
            }
        }
    }
}
