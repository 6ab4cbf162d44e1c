/*
 * Writes Wasim input files for the setup, solve, snapshots and stru steps by replacing #tag#
 * placeholders in text templates with quoted file names, flags and padded numbers. Every Create
 * method goes through CreateInputFile. There, a template missing from the project directory is
 * first restored from an embedded resource. The template is then copied to the working directory
 * and read, the copy is deleted, the caller's lambda replaces the tags, and the result is written
 * back under the same name. The solve file also has unused lines commented out with '!'.
 * CheckFiles reports which templates a run needs and which of them are missing.
 */
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.Resource;
using MELVENIX.Sesam.Wind.Helpers.String;
using MELVENIX.Sesam.Wind.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SesamWindModel;

namespace MELVENIX.Sesam.Wind.InputCreator
{
    public class WasimInputFile
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        /// <summary>
        /// Static, so every instance and thread shares it. It keeps the exists-check and the write
        /// in CopyTemplateWasimInpToFolder together, so two callers cannot both find a file missing
        /// and write it at the same time.
        /// </summary>
        private static readonly object ThisLock = new object();
        /// <summary>
        /// Field width in the stru template. Most of its tags are padded with trailing spaces to 23
        /// characters, for example "#WasimTlast#" plus 11 spaces, so a 23-wide value replaces the
        /// whole span.
        /// </summary>
        private const int WasimStruStingPaddingLength = 23;
        internal const int DefaultLengthOfPaddedDoubleString = 20;

        private string ProjectDirectory
        {
            get => _projectDirectory;
            set
            {
                // A directory that does not exist, or null, is stored as an empty string.
                // CreateInputFile then skips restoring the template. The check runs only on
                // assignment, which happens in the constructor.
                if (!Directory.Exists(value)) value = string.Empty;
                _projectDirectory = value;
            }
        }

        private string WorkingDirectory
        {
            get => _workingDirectory;
            set
            {
                if (!Directory.Exists(value)) value = string.Empty;
                _workingDirectory = value;
            }
        }

        /// <summary>
        /// Recomputed on every access from the current directory and InputFileName through
        /// FileUtils.GetValidatedPathUnderRoot.
        /// </summary>
        private string InputFileNameProjectDirectoryPath =>
            FileUtils.GetValidatedPathUnderRoot(ProjectDirectory, InputFileName);

        private string InputFileNameWorkingDirectoryPath =>
            FileUtils.GetValidatedPathUnderRoot(WorkingDirectory, InputFileName);

        private string InputFileName { get; }

        private string _projectDirectory;

        private string _workingDirectory;

        public WasimInputFile(string projectDir, string workingDir, string inputFileName)
        {
            ProjectDirectory = projectDir;
            WorkingDirectory = workingDir;
            InputFileName = inputFileName;
        }

        public static void CopyTemplateWasimInpToFolder(string folder, string inputFileName)
        {
            lock (ThisLock)
            {
                StreamWriter writer = null;

                try
                {
                    FileUtils.EnsureDirectoryExists(folder);

                    var fullPathName = FileUtils.GetValidatedPathUnderRoot(folder, inputFileName);

                    // An existing file is kept and never overwritten by the template. The early
                    // return still runs the finally block, where writer is still null.
                    if (System.IO.File.Exists(fullPathName)) return;

                    if (Log.IsDebugEnabled)
                        Log.Debug("CopyTemplateWasimInpToFolder | Copy to: " + fullPathName);

                    // The content comes from the embedded resource named after inputFileName; see
                    // GetWasimInpTemplateFileContent.
                    var templateInputFileContent = GetWasimInpTemplateFileContent(inputFileName);

                    // A null or empty resource is treated as an error, so no empty file is
                    // written.
                    if (string.IsNullOrEmpty(templateInputFileContent))
                    {
                        Log.Error("CopyTemplateWasimInpToFolder Template file content is null");
                        throw new WindDataException("Template file content is null");
                    }

                    writer = FileUtils.StreamWriterWithRetry(fullPathName, false);
                    writer.Write(templateInputFileContent);
                    writer.Flush();
                }
                catch (Exception ex)
                {
                    // Logged and rethrown unchanged, so callers see the original exception type.
                    Log.Error("CopyTemplateWasimInpToFolder Exception: ", ex);
                    throw;
                }
                finally
                {
                    writer?.Close();
                }
            }
        }

        /// <summary>
        /// A missing file gives (shouldSkip true, result true, a message naming the path). A
        /// present file gives (false, false, an empty message).
        /// </summary>
        public static (bool shouldSkip, bool result, string message) CheckFemFileForWasimStru(string wasimStructureFile)
        {
            var exists = System.IO.File.Exists(wasimStructureFile);

            return exists
                ? (false, false, string.Empty)
                : (true, true, $"File does not exist: {wasimStructureFile}");
        }

        public void CreateSetupInputFile(string ssgFile, string jouFile, double gravity, double seaDepth)
        {
            try
            {
                CreateInputFile(content =>
                {
                    // File names are wrapped in single quotes, and gravity and sea depth are
                    // padded to 20 characters by Formatting.DoubleToPaddedString. A tag absent
                    // from the template leaves the content unchanged.
                    content = content.Replace("#..WasimSSGFile#", "'" + ssgFile + "'").Replace("#..WasimJOUFile#",
                        "'" + jouFile + "'").Replace("#WasimGravity#",
                        DoubleToPaddedString(gravity, DefaultLengthOfPaddedDoubleString)).Replace("#WasimSeaDepth#",
                        DoubleToPaddedString(seaDepth, DefaultLengthOfPaddedDoubleString));
                    return content;
                });
            }
            catch (Exception ex)
            {
                Log.Error("CreateSetupInputFile | ", ex);
                throw;
            }
        }

        public void CreateSolveInputFile(string ssgFile, string jouFile, string dryGeoFile, string massInputFile,
            double timeStep, double timeMax, string frcFile, string loadTransferFile, string motFile,
            string shipParFile, string fillDFile, double gravity, double seaDepth, string morisonFile, string topSel,
            double wasimStart, SesamWindModel.CoupledAnalysisType coupledAnalysisType, string bladedResultPrefix, string bladedPositionsFile,
            string bladedSeaFile, string simaWaveElevFile, string simaWaveCompFile, string simaMotionFile,
            string simaForceFile, bool shallRunMorisonModeOnly, bool shallUseDummySsgFile, bool defineLoadConditions = false, string loadConditions = "", string dummySsg = "", bool runF2T = false)
        {
            try
            {
                CreateInputFile(content =>
                {
                    // Fills the tags that both coupled-analysis types share. File names are quoted
                    // and numbers padded to 20. The load-condition flag becomes .true. or .false.,
                    // and its text is inserted only when the flag is set, otherwise empty. The F2T
                    // switch becomes "1." or "0.".
                    content = content.Replace("#..WasimSSGFile#", "'" + ssgFile + "'").Replace("#..WasimJOUFile#",
                            "'" + jouFile + "'").Replace("#..WasimDryGeoFile#", "'" + dryGeoFile + "'")
                        .Replace("#..WasimMassInpFile#", "'" + massInputFile + "'").Replace("#..WasimFrcFile#",
                            "'" + frcFile + "'").Replace("#..WasimLoadTransferFile#", "'" + loadTransferFile + "'")
                        .Replace("#..WasimMotFile#", "'" + motFile + "'").Replace("#..WasimShipParFile#",
                            "'" + shipParFile + "'").Replace("#..WasimFillDFile#", "'" + fillDFile + "'")
                        .Replace("#..WasimMorFile#", "'" + morisonFile + "'").Replace("#WasimMorTopsel#", topSel)
                        .Replace("#WasimTimeStep#", DoubleToPaddedString(timeStep, DefaultLengthOfPaddedDoubleString))
                        .Replace("#WasimTimeMax#", DoubleToPaddedString(timeMax, DefaultLengthOfPaddedDoubleString))
                        .Replace("#WasimGravity#", DoubleToPaddedString(gravity, DefaultLengthOfPaddedDoubleString))
                        .Replace("#WasimSeaDepth#", DoubleToPaddedString(seaDepth, DefaultLengthOfPaddedDoubleString))
                        .Replace("#WasimStart#", DoubleToPaddedString(wasimStart, DefaultLengthOfPaddedDoubleString)).Replace("#..DefineLoadConditions#", "." + (defineLoadConditions ? "true" : "false") + ".").Replace("#..LoadConditions#", defineLoadConditions ? loadConditions : string.Empty).Replace("#..DummySSG#", "'" + dummySsg + "'").Replace("#..RunF2T#", runF2T ? "1." : "0.");

                    switch (coupledAnalysisType)
                    {
                        // Only the chosen type's tags are filled. The other type's tags stay in
                        // the text, and those are what the regex below finds.
                        case SesamWindModel.CoupledAnalysisType.Bladed:
                            content = content.Replace("#..BladedResultsFile#", "'" + bladedResultPrefix + "'")
                                .Replace("#..BladedLocations#", "'" + bladedPositionsFile + "'")
                                .Replace("#..BladedFauxFile#", "'" + bladedResultPrefix + "'")
                                .Replace("#..BladedSEAFile#", "'" + bladedSeaFile + "'");
                            break;
                        case SesamWindModel.CoupledAnalysisType.Sima:
                            // In Morison-only mode the force file becomes
                            // CommonConstants.NoForceFileNeededWhenInMorisonOnlyMode, whatever
                            // simaForceFile holds.
                            content = content.Replace("#..SimaMotionFile#", "'" + simaMotionFile + "'")
                                .Replace("#..SimaForceFile#",
                                    "'" + (shallRunMorisonModeOnly
                                        ? CommonConstants.NoForceFileNeededWhenInMorisonOnlyMode
                                        : simaForceFile) + "'");
                            break;
                        default:
                            // Any other type throws inside the lambda. CreateInputFile has already
                            // deleted the working copy by then, so no file is left in the working
                            // directory, and the catch below logs and rethrows.
                            throw new ArgumentOutOfRangeException(nameof(coupledAnalysisType), coupledAnalysisType, null);
                    }

                    content = ChangeForMorisonOnly(content, shallRunMorisonModeOnly, shallUseDummySsgFile);

                    //Comment out lines with the coupled analysis type that will not be used
                    var typeToExclude = coupledAnalysisType == SesamWindModel.CoupledAnalysisType.Bladed ? SesamWindModel.CoupledAnalysisType.Sima : SesamWindModel.CoupledAnalysisType.Bladed;
                    // For a Bladed run the pattern is ^.*=.*#\.{0,2}Sima.+#.*$. It matches a whole
                    // line with an '=' followed by a still-unfilled tag made of #, up to two dots
                    // and the other type's name. Matching is case-insensitive and, because of
                    // Multiline, works per line.
                    var regex = new System.Text.RegularExpressions.Regex(
                        $"{"^.*=.*"}#\\.{{0,2}}{typeToExclude}" + ".+#.*$",
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                        System.Text.RegularExpressions.RegexOptions.Multiline);
                    content = regex.Replace(content, "!$+");

                    // Bladed runs end here, because the two optional wave-file tags are handled
                    // only for Sima.
                    if (coupledAnalysisType != SesamWindModel.CoupledAnalysisType.Sima) return content;

                    // A non-empty name fills the tag. A null or empty name instead sends the line
                    // holding the tag through the same '!$+' replacement used for the
                    // excluded-type lines.
                    content = !string.IsNullOrEmpty(simaWaveElevFile)
                        ? content.Replace("#..SimaWaveElevFile#", "'" + simaWaveElevFile + "'")
                        : new System.Text.RegularExpressions.Regex("^.*=.*#\\.\\.SimaWaveElevFile#",
                                System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                                System.Text.RegularExpressions.RegexOptions.Multiline)
                            .Replace(content, "!$+");

                    content = !string.IsNullOrEmpty(simaWaveCompFile)
                        ? content.Replace("#..SimaWaveCompFile#", "'" + simaWaveCompFile + "'")
                        : new System.Text.RegularExpressions.Regex("^.*=.*#\\.\\.SimaWaveCompFile#",
                                System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                                System.Text.RegularExpressions.RegexOptions.Multiline)
                            .Replace(content, "!$+");

                    return content;
                });
            }
            catch (Exception ex)
            {
                Log.Error("CreateSolveInputFile | ", ex);
                throw;
            }
        }

        internal static string ChangeForMorisonOnly(string content, bool shallRunMorisonModeOnly, bool shallUseDummySsgFile)
        {
            // The Morison-only flag is written as .true. or .false. in every case.
            content = content.Replace("#MorisonLoadOnly#", "." + (shallRunMorisonModeOnly ? "true" : "false") + ".");

            if (shallRunMorisonModeOnly)
            {
                // Each line containing file_faux followed by '=' is kept but prefixed with '!',
                // since $0 is the whole matched line.
                content = System.Text.RegularExpressions.Regex.Replace(content, "^.*file_faux\\s*=.*$", "!$0", System.Text.RegularExpressions.RegexOptions.Multiline);

                if (shallUseDummySsgFile)
                {
                    // This pattern has no ^.*, so only the text from UDF_LC (1:6) through the '='
                    // becomes "!UDF_LC (1:6)". Any text before it on the line stays.
                    content = System.Text.RegularExpressions.Regex.Replace(content, "UDF_LC \\(1:6\\)(\\s *=|=)",
                        "!UDF_LC (1:6)", System.Text.RegularExpressions.RegexOptions.Multiline);
                }
            }
            else
            {
                // Everything from the line start through the '=' is replaced, so "  UDF_LC (1:6) =
                // 1,2" becomes "!UDF_LC (1:6) 1,2". As a result, the UDF_LC line stays active only
                // in Morison-only mode without a dummy SSG file.
                content = System.Text.RegularExpressions.Regex.Replace(content, "^.*UDF_LC \\(1:6\\)(\\s *=|=)",
                    "!UDF_LC (1:6)", System.Text.RegularExpressions.RegexOptions.Multiline);
            }

            return content;
        }

        public void CreateSnapshotsInputFile(string solveInpFile, string prefix, double tStart, double tLast,
            double tDelta, int nStep)
        {
            try
            {
                CreateInputFile(content =>
                {
                    // The length and mass scale tags are always set to "1". The step count is
                    // written as an integer right-aligned to 20 characters.
                    content = content.Replace("#..WasimSolveInpFile#", "'" + solveInpFile + "'")
                        .Replace("#..WasimSnapshotPrefix#", "'" + prefix + "'").Replace("#WasimScLength#", "1")
                        .Replace("#WasimScMass#", "1")
                        .Replace("#WasimTstart#", DoubleToPaddedString(tStart, DefaultLengthOfPaddedDoubleString))
                        .Replace("#WasimTlast#", DoubleToPaddedString(tLast, DefaultLengthOfPaddedDoubleString))
                        .Replace("#WasimDelt#", DoubleToPaddedString(tDelta, DefaultLengthOfPaddedDoubleString))
                        .Replace("#WasimNstep#", nStep.ToString().PadLeft(DefaultLengthOfPaddedDoubleString));
                    return content;
                });
            }
            catch (Exception ex)
            {
                Log.Error("CreateSnapshotsInputFile | ", ex);
                throw;
            }
        }

        public void CreateStruInputFile(string snapshotFilePrefix, string struPrefix, string femTopSel, string topSel,
            double tStart, double tLast, double tDelta, int nStep)
        {
            try
            {
                CreateInputFile(content =>
                {
                    // Most search strings include trailing spaces up to 23 characters, so the
                    // padded value replaces the whole span. Prefixes are quoted before padding, so
                    // 'run1' is followed by 17 spaces.
                    content = content
                        .Replace("#..WasimSnapshotPrefix#", ("'" + snapshotFilePrefix + "'").PadRight(WasimStruStingPaddingLength))
                        .Replace("#..WasimStruPrefix#    ", ("'" + struPrefix + "'").PadRight(WasimStruStingPaddingLength))
                        .Replace("#WasimFemTopsel#", femTopSel.PadRight(WasimStruStingPaddingLength))
                        .Replace("#WasimMorTopsel#       ", topSel.PadRight(WasimStruStingPaddingLength))
                        .Replace("#WasimTstart#          ", DoubleToPaddedString(tStart, WasimStruStingPaddingLength))
                        .Replace("#WasimTlast#           ", DoubleToPaddedString(tLast, WasimStruStingPaddingLength))
                        .Replace("#WasimDelt#            ", DoubleToPaddedString(tDelta, WasimStruStingPaddingLength))
                        .Replace("#WasimNstep#           ", nStep.ToString().PadLeft(DefaultLengthOfPaddedDoubleString));
                    return content;
                });
            }
            catch (Exception ex)
            {
                Log.Error("CreateStruInputFile | ", ex);
                throw;
            }
        }

        /// <summary>
        /// Order matters: restore a missing template in the project directory from the embedded one
        /// (as the Wajac input does), check the template exists, copy it to the working directory,
        /// read it, delete the copy, apply the tag swaps, then write the result under the same name.
        /// </summary>
        private void CreateInputFile(Func<string, string> replaceTagsFunc)
        {
            // An empty ProjectDirectory means the constructor was given a missing directory. No
            // restore is attempted, and the guard below decides whether to continue.
            if (!string.IsNullOrEmpty(ProjectDirectory))
                CopyTemplateWasimInpToFolder(ProjectDirectory, InputFileName);
            TemplateInputFileGuard();
            FileUtils.CopyFileAndSetNormalAttributes(InputFileNameProjectDirectoryPath, InputFileNameWorkingDirectoryPath);

            var content = FileUtils.ReadToEndWithRetry(InputFileNameWorkingDirectoryPath);

            // The working copy is removed before the tags are replaced, so if replaceTagsFunc
            // throws, no file with this name remains in the working directory.
            FileUtils.DeleteFileIfExists(InputFileNameWorkingDirectoryPath);

            content = replaceTagsFunc.Invoke(content);
            StreamWriter writer = null;
            try
            {
                writer = FileUtils.StreamWriterWithRetry(InputFileNameWorkingDirectoryPath, false);
                writer.Write(content);
                writer.Flush();
            }
            catch (Exception ex)
            {
                Log.Error("CreateInputFile Exception: ", ex);
                throw;
            }
            finally
            {
                // Closed even when writing fails, so the file handle is not left open.
                writer?.Close();
            }
        }

        private void TemplateInputFileGuard()
        {
            // The project-directory path appears both in the message and as the exception's
            // FileName.
            if (!System.IO.File.Exists(InputFileNameProjectDirectoryPath))
                throw new FileNotFoundException("TemplateFile does not exist: " + InputFileNameProjectDirectoryPath,
                    InputFileNameProjectDirectoryPath);
        }

        private static string DoubleToPaddedString(double d, int length = 20)
        {
            return Formatting.DoubleToPaddedString(d, length);
        }

        internal static string GetWasimInpTemplateFileContent(string inputFileName)
        {
            try
            {
                // A resource name is this prefix plus the file name, so Wasim_setup.inp maps to
                // MELVENIX.Sesam.Wind.InputCreator.Resources.Wasim_setup.inp. Any failure becomes
                // an ArgumentException carrying the logged message.
                var manifestResourceName = "MELVENIX.Sesam.Wind.InputCreator.Resources." + inputFileName;
                return ReadResource.GetStreamContent(System.Reflection.Assembly.GetExecutingAssembly(), manifestResourceName);
            }
            catch (Exception ex)
            {
                var exMessage = Log.Debug(ex);
                Log.Error("GetWasimInpTemplateFileContent Exception: " + exMessage);
                throw new ArgumentException(exMessage);
            }
        }

        public static bool CheckFiles(string projectFolderPath, bool shallRunFloatingWasimSetup,
            bool shallRunFloatingWasimSolve, bool shallRunFloatingWasimSnapshots, bool shallRunFloatingWasimStru,
            List<string> requiredInputFiles, out List<string> missingFiles, bool contextIsCopyWorkspaceToClipboard = false)
        {
            // Logs the name of the calling method, taken from the stack frame one level up.
            if (Log.IsInfoEnabled)
                Log.Info($"{nameof(CheckFiles)}{Environment.NewLine}>> coming from {new System.Diagnostics.StackFrame(1, false).GetMethod()?.Name}{Environment.NewLine}                    {projectFolderPath}");

            missingFiles = new List<string>();

            var tempRequiredFiles = new List<string>();

            // For one file, adds its name to the given list if it is missing, and adds its full
            // path to the required list whether it exists or not.
            void GetMissingFiles(List<string> files, string inputFileName)
            {
                var fullPathName = FileUtils.GetValidatedPathUnderRoot(projectFolderPath, inputFileName);
                if (!System.IO.File.Exists(fullPathName)) files.Add(inputFileName);
                tempRequiredFiles.Add(fullPathName);
            }

            // With contextIsCopyWorkspaceToClipboard set, all four files are checked whatever the
            // run flags say.
            if (contextIsCopyWorkspaceToClipboard | shallRunFloatingWasimSetup)
            {
                GetMissingFiles(missingFiles, "Wasim_setup.inp");
            }

            if (contextIsCopyWorkspaceToClipboard | shallRunFloatingWasimSolve)
            {
                GetMissingFiles(missingFiles, "Wasim_solve.inp");
            }

            if (contextIsCopyWorkspaceToClipboard | shallRunFloatingWasimSnapshots)
            {
                GetMissingFiles(missingFiles, "Wasim_snapshots.inp");
            }

            if (contextIsCopyWorkspaceToClipboard | shallRunFloatingWasimStru)
            {
                GetMissingFiles(missingFiles, "Wasim_stru.inp");
            }

            if (Log.IsInfoEnabled)
                Log.Info(
                    $"{nameof(CheckFiles)} return{Environment.NewLine}   #missingFiles:       {missingFiles.Count}");

            // Paths are appended to the caller's list and the list is not cleared here, so
            // repeated calls accumulate entries. For example, with the setup and solve flags set
            // and only Wasim_solve.inp missing, two paths are appended, missingFiles holds
            // Wasim_solve.inp, and the method returns false.
            requiredInputFiles.AddRange(tempRequiredFiles.ToArray());
            return !missingFiles.Any();
        }
    }
}
