/*
 * Prepares and finishes a load case that runs the Splice executable followed by Sestra as one
 * external application. PreExecute updates the combination status and checks input data. It
 * records the versions of both applications, builds the Sestra inputs ahead of the run (BSEL cards
 * in the T1 FEM file, SESTRA.INP from a template, optional gravity loads) and copies splice.inp
 * from the project folder into the working directory. PostExecute sets the status again and writes
 * the end time for both applications. Failures during preparation are logged and rethrown through
 * LogAndThrowException.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.InputCreator;
using MELVENIX.Sesam.Wind.InputCreator.Sestra.Gravity;
using MELVENIX.Sesam.Wind.InputCreator.Sestra.InputFile;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.NewDataMerger.Wind;
using GALDALOR.Sesam.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using System.Collections.Generic;

namespace GALDALOR.Sesam.Wind.ExecutionModel
{
    // Executes Sestra *and* Splice
    public class SpliceTask : SesamExecutableTask<SesamWindLoadcase>
    {
        /// <summary>
        /// Status text built in the constructor as "Splice + Sestra".
        /// </summary>
        private string ApplicationDisplay { get; set; }
        /// <summary>
        /// Both names are passed to the version and end-time writers, so the records cover Splice
        /// and Sestra together.
        /// </summary>
        private readonly List<string> applicationNames = new List<string> { "Splice", "Sestra" };

        public SpliceTask()
        {
            Application = "Splice";
            ApplicationDisplay = Application + " + Sestra";
            DefaultExecutableName = "Splice";
            ExpectedReturnCode = 0;
            // Tells the base executable task that this application has no standard error stream.
            ApplicationHasNoStandardErrorStream = true;
            Name = "Run Splice";
        }

        protected override void PreExecute(IScope scope, object context)
        {
            // The public overload does all the preparation; the status is then set once more after
            // it returns.
            PreExecute(context);
            SetJobStatus(ExecutionFileHelper.GetLc(context));
        }

        /// <summary>
        /// Public and scope-free, so it can be called directly. Any exception during preparation is
        /// rethrown through LogAndThrowException with the working directory and application name.
        /// </summary>
        public void PreExecute(object context)
        {
            if (Log.IsDebugEnabled)
                Log.Debug(nameof(PreExecute));
            var lc = ExecutionFileHelper.GetLc(context);
            try
            {
                SetJobStatus(lc);
                CheckUpdateInputData(lc);

                WriteApplicationVersionUsedToDisk(lc, lc.WorkingDirectory, applicationNames);

                // Ensure existence of correct file patterns for Sestra.
                // This preparation is done in the Splice task as not to delay the process.
                PrepareForSestra(lc);
                // The copy runs last, after the Sestra preparation has succeeded.
                CopySpliceInpFromProjectFolderToCombinationFolder(lc, Application);
            }
            catch (Exception exc)
            {
                LogAndThrowException(exc, lc.WorkingDirectory, Application, nameof(PreExecute));
            }
        }

        /// <summary>
        /// Best effort: a null Combination is skipped and any exception is swallowed, so a failed
        /// status update never stops the task.
        /// </summary>
        private void SetJobStatus(SesamWindLoadcase lc)
        {
            try
            {
                if (lc.Combination != null)
                    lc.Combination.JobStatus = "Processing in " + ApplicationDisplay;
            }
            catch
            {
                // ignored
            }
        }

        public static void CopySpliceInpFromProjectFolderToCombinationFolder(SesamWindLoadcase lc, string application = "")
        {
            try
            {
                // get full path to splice.inp in project folder
                var spliceInpPathFromProjectDirectory = FileUtils.GetValidatedPathUnderRoot(lc.ProjectDirectory, "splice.inp");
                // If LogAndThrowException throws here, the catch below receives that exception and
                // passes it through LogAndThrowException a second time.
                if (spliceInpPathFromProjectDirectory == null || !File.Exists(spliceInpPathFromProjectDirectory))
                    LogAndThrowException($"Splice input file {spliceInpPathFromProjectDirectory ?? "null"} does not exist", lc.WorkingDirectory, application);

                // get full path to splice.inp in working directory
                var spliceInpPathInWorkingDirectory = FileUtils.GetValidatedPathUnderRoot(lc.WorkingDirectory, "splice.inp");

                // Make sure splice.inp is writable. This is because tasks should try not to promote to run with Admin credentials.
                ExecutionFileHelper.SetFileAttributeToNormal(spliceInpPathInWorkingDirectory);

                // Overwrite is true, so an earlier copy is replaced. Attributes are reset before
                // the copy so a read-only target cannot block it, and after it so the copy does
                // not keep a read-only attribute taken from the source.
                File.Copy(spliceInpPathFromProjectDirectory, spliceInpPathInWorkingDirectory, true);
                ExecutionFileHelper.SetFileAttributeToNormal(spliceInpPathInWorkingDirectory);
            }
            catch (Exception exc)
            {
                // lc?. keeps this handler from dereferencing a null load case.
                LogAndThrowException(exc, lc?.WorkingDirectory, application);
            }
        }

        protected override void PostExecute(IScope scope, object context)
        {
            SesamWindLoadcase lc = ExecutionFileHelper.GetLc(context);
            SetJobStatus(lc);
            // Uses the same two names as PreExecute, so each version record gets a matching end
            // time.
            WriteApplicationVersionUsedEndDateTimeToDisk(lc.WorkingDirectory, applicationNames);
        }

        /// <summary>
        /// Ensure existence of correct file patterns for Sestra.
        /// This preparation is done in the Splice task as not to delay the process.
        /// </summary>
        /// <param name="lc">Load case to execute</param>
        protected static void PrepareForSestra(SesamWindLoadcase lc)
        {
            // Delete old merge output files
            ExecutionFileHelper.DeletePreviouslyGeneratedOutputIfExists(lc.WorkingDirectory, lc.StructureFileName, lc.WindMergeData.FemFileNumber);

            // Find discretization boundaries of the load case
            var t1FemPath = Path.Combine(lc.WorkingDirectory, lc.StructureFileName);
            // The discretization is read from the "_withWave_S1.FEM" sibling: "model_T1.FEM"
            // becomes "model_withWave_S1.FEM". Replace is case-sensitive, so a name without
            // exactly "_T1.FEM" is read unchanged.
            var discretization = DiscretizationReader.Read(t1FemPath.Replace("_T1.FEM", "_withWave_S1.FEM"));
            // Start and end indices bound the BSEL cards, which are written into the T1 FEM file
            // in place because the source and target paths are the same.
            var dischargeStart = discretization.Index.Start;
            var dischargeEnd = discretization.Index.End;

            // Add BSEL cards according to stored discretization
            UpdateT1Fem.AddBSellCards(t1FemPath, t1FemPath, dischargeStart, dischargeEnd);

            // Make a Sestra input file from a template
            var structureFilePrefix
                = FileNames.GetStructureFilePrefix(Path.GetFileName(lc.StructureFilePath));
            // Sets SestraInputFile on the load case as a side effect; the wave-load prefix below
            // is derived from it.
            lc.SestraInputFile = FileNames.FindWaveLoadsFile(lc.StructureFilePath, lc.WindMergeData.FemFileNumber, lc.WorkingDirectory);
            var waveLoadPrefix = FileNames.GetSestraFilePrefix(lc.SestraInputFile);
            // The super-element point count is passed to the template as the number of nodes.
            var noOfNodes = ExecutionFileHelper.GetNumberOfOfSuperElementPoints(lc);

            var inputFile = new SestraInputFile(lc.ProjectDirectory, lc.WorkingDirectory, "SESTRA.INP");
            // Stress stiffening selects the template variant; everything else comes from the load
            // case and project settings.
            string mainTemplatename = lc.DoStressStiffening ? "SingleSuperElementWithStressStiffening" : "SingleSuperElement";

            inputFile.CreateInputFile(
                SestraInputPrefixesFactory.CreatePrefixes(structureFilePrefix, waveLoadPrefix, structureFilePrefix),
                mainTemplatename,
                lc.DoDynamicAnalysis,
                lc.WindMergeData.TimeIncrement,
                lc.DoDynamicanalysisModelSuperPosition,
                lc.Model.ProjectSettings.NumberOfEigenvaluesUsedForModalSuperPosition,
                noOfNodes,
                lc.Model.ProjectSettings.RayleighDampingMassMatrixFactor,
                lc.Model.ProjectSettings.RayleighDampingStiffnessMatrixFactor,
                lc.ConvertFormat);

            if (lc.Model.ProjectSettings.IncludeSelfWeight)
            {
                // Regex.Replace changes every "_L" to "_S", so "case_L1.FEM" becomes
                // "case_S1.FEM". The pattern has no special characters, and gravity is applied
                // with factor 1.
                GravityLoadsAppender.AddGravityLoads(lc.WorkingDirectory, waveLoadPrefix, Regex.Replace(lc.SestraInputFile, "_L", "_S"), lc.Model.ProjectSettings.Gravity, 1);
            }
        }

        /// <summary>
        /// Logger named after the declaring type, SpliceTask.
        /// </summary>
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
    }

}
