/*
 * Prepares the inputs for two Wasim programs of a load case, solve and stru. Each constructor sets
 * the application, the executable, an expected return code of 0 and a listing file in
 * postExecuteVerificationFiles. PreExecute runs under ThisLock and does the following in order: it
 * records the job status, the application version and the selected analysis step, writes a Wasim
 * input file into the load case's working folder, and then sets the command-line arguments to name
 * that file. Solve builds its input from the project settings, the timing and the Bladed or SIMA
 * result paths. Stru first copies the structure file into the working folder, then builds its
 * input from the snapshot and structure prefixes. Any exception during preparation goes to
 * LogAndThrowException with the working folder and the executable name.
 */
using GALDALOR.Sesam.Commons.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using GALDALOR.Sesam.Wind.ExecutionModel.Tasks.Wasim;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.InputCreator;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace GALDALOR.Sesam.ExecutionModel
{
    /// <summary>
    /// Wasim solve: the floating structure's motions in the coupled (Bladed or SIMA) results, on the
    /// model the setup step wrote (prefix "Wasim", the workspace's SSG file).
    /// </summary>
    public class WasimSolveTask : WasimTaskBase
    {
        public const string InputFileName = "Wasim_solve.inp";

        public WasimSolveTask()
        {
            Application = "Wasim";
            DefaultExecutableName = "Wasim_Solve";
            ExpectedReturnCode = 0;
            Name = "Run Wasim_Solve";
            postExecuteVerificationFiles = new List<string> { "Wasim_solve.lis" };
        }

        protected override void PreExecute(IScope scope, object context)
        {
            // Preparation holds ThisLock, so PreExecute calls that share that lock run one at a
            // time.
            lock (ThisLock)
            {
                var lc = ExecutionFileHelper.GetLc(context);
                try
                {
                    SetJobStatus(lc, scope);
                    WriteApplicationVersionUsedToDisk(lc, lc.WorkingDirectory, DefaultExecutableName);
                    WriteSelectedAnalysisStepForTheRunToDisk(lc);
                    // The seven paths start as null and are passed by ref so
                    // PrepareBladedOrSimaInputFilePaths can set them; all seven are then handed to
                    // CreateSolveInputFile.
                    string bladedPrefix = null, bladedPositions = null, bladedSea = null, simaWaveElevation = null, simaWaveComponents = null, simaMotion = null, simaForce = null;
                    PrepareBladedOrSimaInputFilePaths(lc, ref bladedPrefix, ref bladedPositions, ref bladedSea, ref simaWaveElevation, ref simaWaveComponents, ref simaMotion, ref simaForce);
                    var settings = lc.Model.ProjectSettings;
                    // Only the start and end times are used here, and the other two timing values
                    // are discarded.
                    var (startTime, endTime, _, _) = GetTimingParameters(lc, true);
                    // The model prefix is "Wasim" and gravity is negated, so 9.81 is written as
                    // -9.81. The water depth is the project depth plus the combination's
                    // difference, for example 30 + 2 = 32.
                    new WasimInputFile(lc.ProjectDirectory, lc.WorkingDirectory, InputFileName).CreateSolveInputFile(
                        settings.WasimSsgFile, "Wasim", string.Empty, string.Empty, settings.TimeStep, endTime, string.Empty, string.Empty,
                        string.Empty, string.Empty, string.Empty, -settings.Gravity, settings.Depth + lc.Combination.WaterDepthDifference,
                        string.Empty, string.Empty, startTime, settings.CoupledAnalysisType, bladedPrefix, bladedPositions, bladedSea,
                        simaWaveElevation, simaWaveComponents, simaMotion, simaForce, false, false);
                    // Arguments are set only after the input file has been written, and they point
                    // at InputFileName in the working folder.
                    SetCommandLineArgumentsForLoadCase(lc, InputFileName);
                }
                catch (Exception exception)
                {
                    LogAndThrowException(exception, lc.WorkingDirectory, DefaultExecutableName, nameof(PreExecute));
                }
            }
        }
    }

    /// <summary>Wasim stru: the snapshots as load cases on the structure model (loads files for the solver).</summary>
    public class WasimStruTask : WasimTaskBase
    {
        public const string InputFileName = "Wasim_stru.inp";

        public WasimStruTask()
        {
            Application = "Wasim";
            DefaultExecutableName = "Wasim_Stru";
            ExpectedReturnCode = 0;
            Name = "Run Wasim_Stru";
            postExecuteVerificationFiles = new List<string> { "Wasim_stru.lis" };
        }

        protected override void PreExecute(IScope scope, object context)
        {
            lock (ThisLock)
            {
                var lc = ExecutionFileHelper.GetLc(context);
                try
                {
                    SetJobStatus(lc, scope);
                    WriteApplicationVersionUsedToDisk(lc, lc.WorkingDirectory, DefaultExecutableName);
                    WriteSelectedAnalysisStepForTheRunToDisk(lc);
                    // The structure file must be in the working folder before the stru input
                    // refers to it by prefix. If the copy fails, the step is logged and thrown.
                    if (!ExecutionFileHelper.CopyStructureFileToWaveWindCombinationDirectory(lc))
                        LogAndThrowException($"Unable to copy structure file to {lc.WorkingDirectory}", lc.WorkingDirectory, DefaultExecutableName, nameof(PreExecute));
                    // Unlike solve, stru uses all four timing values: start, end, time step and
                    // number of load cases.
                    var (startTime, endTime, timeStep, numberOfLoadCases) = GetTimingParameters(lc, true);
                    // Snapshot files are read by WasimSnapshotFilePrefix, and the structure prefix
                    // is derived from the load case's structure file name.
                    new WasimInputFile(lc.ProjectDirectory, lc.WorkingDirectory, InputFileName).CreateStruInputFile(
                        WasimSnapshotFilePrefix, FileNames.GetStructureFilePrefix(lc.StructureFileName), string.Empty, string.Empty,
                        startTime, endTime, timeStep, numberOfLoadCases);
                    SetCommandLineArgumentsForLoadCase(lc, InputFileName);
                }
                catch (Exception exception)
                {
                    LogAndThrowException(exception, lc.WorkingDirectory, DefaultExecutableName, nameof(PreExecute));
                }
            }
        }
    }
}
