/*
 * Prepares and runs a Sesam Core precompute unit-response job for one loadcase. PreExecute checks
 * the Sesam Core and WADAM versions, clears the earlier execution record, and builds the inp and
 * exe folders under the working directory. It fills inp with the structure model, a
 * T<superelement>.FEM copy and any WADAM FEM files, then passes the loadcase to
 * PrepareSesamCoreRunSpecification. PrepareArgsForLocal builds the command line from the same
 * folder layout and from the node and Morison lists. PostExecute moves selected output into the
 * project precompute folder on local runs and records the end time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GALDALOR.Sesam.Wind.ExecutionModel.Contexts;
using MELVENIX.Sesam.Wind.Logger;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Sesam.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.String;
using Parse = MELVENIX.Sesam.Wind.Helpers.String.Parse;
using SesamWindModel;
using System.Text;
namespace GALDALOR.Sesam.Wind.ExecutionModel.Tasks.SesamCore
{
    /// <summary>
    /// Computes unit responses with Sesam Core and WADAM, then moves the resulting SIN files and
    /// the response database into the project precompute folder.
    /// </summary>
    public class SesamCorePreComputeUnitResponseTask : SesamCoreBaseTask
    {
        /// <summary>
        /// PreExecute compares the installed WADAM against this version, and its error message
        /// repeats the number as text.
        /// </summary>
        private const string MinimumVersionOfWadamForPrecomputeUnitResponse = "10.4.0";
        public const string ApplicationDisplayName = "Sesam Core Precompute";
        /// <summary>
        /// Both folder names are resolved under the working directory by ExeDir and InpDir, and
        /// InputFolderName is also the subfolder CopyFemFile writes into.
        /// </summary>
        private const string ExecutionFolderName = "exe";
        private const string InputFolderName = "inp";
        /// <summary>
        /// The output folder is the working directory itself, so results end up next to the exe and
        /// inp subfolders.
        /// </summary>
        private const string OutputFolderName = ".";

        /// <summary>
        /// The logger is keyed to the declaring type; PreExecute logs the built arguments through
        /// it, and the move-failure message includes its Debug output.
        /// </summary>
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        protected override string GetDisplayApplicationName()
        {
            return ApplicationDisplayName;
        }

        /// <summary>
        /// The end time is written for both local and cloud runs, after any move has finished.
        /// </summary>
        protected override void PostExecute(IScope scope, object context)
        {
            var loadcase = ExecutionFileHelper.GetLc(context);
            // Cloud runs leave their output where it is; only local runs move files into the
            // project folder.
            if (!loadcase.Model.General.ShallRunInCloud)
            {
                SetJobStatus(loadcase, scope, $"Copying precompute output to '{loadcase.Model.ProjectSettings.ResponseReconstruction?.PrecomputeSubFolderPath}'");
                // OutDir is the working directory itself, so moving starts from the loadcase root
                // and not from a subfolder.
                MovePrecomputedFilesToInputPrecomputeFolder(loadcase, OutDir(loadcase), loadcase.ProjectDirectory, loadcase.Model.ProjectSettings?.ResponseReconstruction?.PrecomputeSubFolderPath);
            }

            WriteApplicationVersionUsedEndDateTimeToDisk(loadcase.WorkingDirectory);
        }

        /// <summary>
        /// Only ApplicationException is turned into a logged failure here; other exception types
        /// leave the method unchanged.
        /// </summary>
        private void MovePrecomputedFilesToInputPrecomputeFolder(SesamWindLoadcase lc, string fromFolder,
            string projectFolderPath, string precomputeSubFolderPath)
        {
            try
            {
                // The target is resolved against the project directory and created first, so both
                // moves have an existing destination.
                var toFolder = Path.Combine(projectFolderPath, precomputeSubFolderPath);
                FileUtils.EnsureDirectoryExists(toFolder);
                // Only SIN files matching *R*.SIN and ResponseDatabase.json are moved; other
                // output stays in the working directory.
                FilesInFolders.MoveAllFilesWithTheGivenExtensionFromWorkingDirectoryToTheProjectDirectory(fromFolder,
                    toFolder, "*R*.SIN");
                FilesInFolders.MoveAllFilesWithTheGivenExtensionFromWorkingDirectoryToTheProjectDirectory(
                    fromFolder, toFolder, "ResponseDatabase.json");
            }
            catch (ApplicationException e)
            {
                LogAndThrowException("Could not copy precomputed files file. Exception: " + Log.Debug(e),
                    lc.WorkingDirectory,
                    GetDisplayApplicationName());
            }
        }

        public SesamCorePreComputeUnitResponseTask()
        {
            Name = "Sesam Core Precompute Unit Response";
        }

        /// <summary>
        /// A context that is not a loadcase ends the method without error; any failure after that
        /// is reported through LogAndThrowException with the working directory.
        /// </summary>
        protected override void PreExecute(IScope scope, object context)
        {
            base.PreExecute(scope, context);
            var loadcase = context as SesamWindLoadcase;
            if (loadcase == null)
            {
                return;
            }

            try
            {
                if (!AppVersionExists(Application, MinimumVersionOfSesamCore, loadcase))
                {
                    LogAndThrowException(Application + " 4.1.0 is needed.", loadcase.WorkingDirectory,
                        Application, "");
                }

                // The error names DefaultExecutableName when it is set and falls back to
                // Application otherwise.
                if (!AppVersionExists("WADAM", MinimumVersionOfWadamForPrecomputeUnitResponse, loadcase))
                {
                    LogAndThrowException("WADAM 10.4.0 is needed to run precompute unit response.",
                        loadcase.WorkingDirectory, DefaultExecutableName ?? Application, "");
                }

                // Removes the execution record of an earlier run before new status and application
                // data are written.
                DeleteXmlFileStoringExecutionInformation(loadcase);
                SetJobStatusAndApplicationsUsedData(scope, loadcase);

                var inpDir = InpDir(loadcase);
                var exeDir = ExeDir(loadcase);
                var outDir = OutDir(loadcase);

                // CreateDirectory does nothing when the folder exists, and inp must exist before
                // CopyFemFile writes into it.
                Directory.CreateDirectory(exeDir);
                Directory.CreateDirectory(inpDir); 
                CopyFemFile(loadcase, InputFolderName);

                // The superelement number comes from the structure file name and becomes part of
                // the T<number>.FEM target name.
                var superNo = FileNames.GetSuperelementNumberFromStructureFileName(loadcase.Model.ProjectSettings.StructureFile);
                var femFileToCopyFrom = FileUtils.GetValidatedPathUnderRoot(inpDir, loadcase.Model.ProjectSettings.StructureFile);
                // Sesam Core expects the model under the T<superelement>.FEM name, so the copied
                // structure file is duplicated under that name and overwrites an older copy.
                var femFileDestination = FileUtils.GetValidatedPathUnderRoot(inpDir, $"T{superNo}.FEM");
                
                // The overwrite flag lets a rerun in the same working directory replace the T file
                // left by an earlier run.
                File.Copy(femFileToCopyFrom, femFileDestination, true);

                CheckAndCopyWadamFiles(loadcase);

                // Precompute passes no fatigue analysis specification; only the Sesam Core input
                // and the loadcase go into the run specification.
                PrepareSesamCoreRunSpecification(loadcase.SesamCoreInput, null, loadcase);
                Log.Info(loadcase.Arguments);
            }
            catch (Exception e)
            {
                LogAndThrowException(e, loadcase.WorkingDirectory,
                    GetDisplayApplicationName());
            }
        }

        /// <summary>
        /// The configured folder is validated under the project directory and searched for *.FEM
        /// files at its top level only.
        /// </summary>
        private void CheckAndCopyWadamFiles(SesamWindLoadcase loadcase)
        {
            // A WADAM input folder is optional; when it is set it must hold at least one FEM file.
            if (string.IsNullOrEmpty(loadcase.Model.ProjectSettings?.ResponseReconstruction?.PrecomputeInputFolderPath))
            {
                return;
            }

            var filesToCopy = Directory.GetFiles(FileUtils.GetValidatedPathUnderRoot(loadcase.ProjectDirectory, loadcase.Model.ProjectSettings.ResponseReconstruction.PrecomputeInputFolderPath),
                "*.FEM");
            if (filesToCopy.Length == 0)
            {
                LogAndThrowException(
                    "No WADAM input files found in folder " + loadcase.Model.ProjectSettings.ResponseReconstruction.PrecomputeInputFolderPath,
                    loadcase.WorkingDirectory, GetDisplayApplicationName());
                return;
            }

            foreach (var file in filesToCopy)
            {
                // Each WADAM FEM file goes into inp with overwrite on, so a file with the same
                // name as the structure model replaces that copy.
                ExecutionFileHelper.CopyFileToWaveWindCombinationDirectory(file, InpDir(loadcase), true);
            }
        }

        
        /// <summary>
        /// All paths come from the loadcase through InpDir, ExeDir and OutDir. Tokens keep a fixed
        /// order: the two verbs, the folders, the model, -p, the parallel count, --remove-loads,
        /// repeated -n and -c entries, an optional -dbg, and the user's extra arguments last. For
        /// example, nodes "3,7", no Morison list and four parallel tasks give " ... --max-parallel
        /// 4 --remove-loads -n 3 -n 7" and then the extra arguments.
        /// </summary>
        protected internal override string PrepareArgsForLocal(string jsonFilePath, string loadcaseDirectory, SesamCoreContext input,
            SesamWindLoadcase? loadcase = null)
        {
            // Because OutputFolderName is ".", the -o value resolves to the working directory.
            var inpDir = InpDir(loadcase);
            var exeDir = ExeDir(loadcase);
            var outDir = OutDir(loadcase);
            
            var args = new StringBuilder()
                .Append(" precompute")
                .Append(" unit-response")
                .Append($" -i \"{inpDir}\"")
                .Append($" -o \"{outDir}\"")
                .Append($" -e \"{exeDir}\"")
                .Append($" -m \"{FileUtils.GetValidatedPathUnderRoot(inpDir, loadcase?.Model?.ProjectSettings?.StructureFile)}\"")
                .Append(" -p")
                .Append($" --max-parallel {GeneralNumberOfParallelTasksBetweenOneAndEight(loadcase)}")
                .Append(" --remove-loads")
                .Append(NodesAsInputForSesamCore(loadcase))
                .Append(MorisonSectionsAsInputForSesamCore(loadcase))
                .Append(input.Debug
                    ? " -dbg"
                    :  string.Empty)
                .Append($" {input.ExtraCmdLineArgs}")
                .ToString();

            return args;
        }

        private static int GeneralNumberOfParallelTasksBetweenOneAndEight(SesamWindLoadcase? loadcase)
        {
            // Keeps the parallel count between 1 and 8, using 1 when the setting is missing; for
            // example 12 becomes 8 and 0 becomes 1.
            return Math.Clamp(loadcase?.Model?.General?.NumberOfParallelTasks ?? 1, 1, 8);
        }

        /// <summary>
        /// Each folder is validated under the working directory, so a folder name cannot place the
        /// path outside that root.
        /// </summary>
        private static string InpDir(SesamWindLoadcase loadcase) => FileUtils.GetValidatedPathUnderRoot(loadcase.WorkingDirectory, InputFolderName);
        private static string ExeDir(SesamWindLoadcase loadcase) => FileUtils.GetValidatedPathUnderRoot(loadcase.WorkingDirectory, ExecutionFolderName);
        private static string OutDir(SesamWindLoadcase loadcase) => FileUtils.GetValidatedPathUnderRoot(loadcase.WorkingDirectory, OutputFolderName);

        private static string NodesAsInputForSesamCore(SesamWindLoadcase? loadcase)
        {
            // A missing node list becomes an empty string, which adds no -n flags.
            return BuildCommandLineList("-n", loadcase.Model.ProjectSettings?.ResponseReconstruction?.NodeList ?? string.Empty);
        }

        private static string MorisonSectionsAsInputForSesamCore(SesamWindLoadcase? loadcase)
        {
            return BuildCommandLineList("-c", loadcase.Model.ProjectSettings?.ResponseReconstruction?.MorisonList ?? string.Empty);
        }

        /// <summary>
        /// Repeats the flag for each integer, so "3,7" with "-n" gives " -n 3 -n 7", and an empty
        /// list gives an empty string.
        /// </summary>
        private static string BuildCommandLineList(string commandlineArgument, string commaSeparatedList)
        {
            var sb = new StringBuilder();
            foreach (var number in Parse.GetIntegersFromCommaSeparatedString(commaSeparatedList))
            {
                // Each entry begins with a space, so the result joins directly to the other
                // argument pieces.
                sb.Append($" {commandlineArgument} {number}");
            }

            return sb.ToString();
        }
    }
}
