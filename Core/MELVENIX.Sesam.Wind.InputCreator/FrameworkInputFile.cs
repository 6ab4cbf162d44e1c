/*
 * Supplies the JNL journal templates embedded in the assembly, writes a template into a folder
 * when the target file is absent, builds and recognises numbered post-processing const journal
 * names, and checks journal content. Both copy methods share one static lock, so the existence
 * check and the write of one copy cannot interleave with another copy in the same process.
 * IsInputFileContentOk scans a journal line by line for keyword markers and accepts it only when
 * '#FactoredResultCombinations#' comes before 'SELECT LOAD-CASE', '#LCSTART#', '#LCEND#' and
 * 'RUN'. AreJnlFilesOk resolves the base const file and its numbered siblings under a project
 * folder, lists absent ones, then runs that content check on each existing file and joins
 * everything into one message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.Resource;
using MELVENIX.Sesam.Wind.Logger;
using SesamWindModel;

namespace MELVENIX.Sesam.Wind.InputCreator
{
    public static class FrameworkInputFile
    {
        /// <summary>
        /// The logger is named after the declaring type of the static initializer, which is this
        /// class.
        /// </summary>
        private static readonly ISWiMLog Log =
            LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Held for the whole of CopyTemplateJnlToFolder, so concurrent callers of either copy
        /// method run one after another.
        /// </summary>
        private static readonly Object ThisLock = new object();

        /// <summary>
        /// The first, third and fourth markers are matched anywhere in a line; the 'SELECT
        /// LOAD-CASE' and 'RUN' keywords must start the line after leading whitespace. Both kinds
        /// of match are case-sensitive.
        /// </summary>
        private const string FactoredResultCombinations = "#FactoredResultCombinations#";
        private const string SelectLoadCase = "SELECT LOAD-CASE";
        private const string LcStart = "#LCSTART#";
        private const string LcEnd = "#LCEND#";
        private const string Run = "RUN";

        public static string JnlTemplateFileContent()
        {
            // The string must equal the manifest name of the embedded resource, or the lookup
            // finds nothing.
            const string frameworkInputTemplateJnlName = "MELVENIX.Sesam.Wind.InputCreator.Resources.FrameworkInputTemplate.JNL";
            return ReadResource.GetStreamContent(Assembly.GetExecutingAssembly(), frameworkInputTemplateJnlName);
        }

        public static string SesamCoreJnlTemplateFileContent()
        {
            const string sesamCoreInputTemplateJnlName = "MELVENIX.Sesam.Wind.InputCreator.Resources.SesamCoreInputTemplate.JNL";
            return ReadResource.GetStreamContent(Assembly.GetExecutingAssembly(), sesamCoreInputTemplateJnlName);
        }

        /// <summary>
        /// Writes the framework template under inputFileName only when no such file is there yet;
        /// an existing file is left as it is.
        /// </summary>
        public static void CopyTemplateFrameworkJnlToFolder(string folder, string inputFileName)
        {
            CopyTemplateJnlToFolder(folder, inputFileName, JnlTemplateFileContent,
                nameof(CopyTemplateFrameworkJnlToFolder));
        }

        public static void CopyTemplateSesamCoreJnlToFolder(string folder, string inputFileName)
        {
            CopyTemplateJnlToFolder(folder, inputFileName, SesamCoreJnlTemplateFileContent,
                nameof(CopyTemplateSesamCoreJnlToFolder));
        }

        /// <summary>
        /// Yields numbers 0 through N, where N is the count of additional files, so N = 2 gives
        /// three names. The base name comes from the SesamCore or the framework const journal,
        /// depending on CodeCheckWithSesamCore, and InputFileNameUtil decides how each number
        /// appears in the name. A null projectSettings throws ArgumentNullException.
        /// </summary>
        public static IEnumerable<string> GetPostProcessingConstJournalFileNames(SesamWindExtensionSetUpProjectSettings projectSettings)
        {
            ArgumentNullException.ThrowIfNull(projectSettings, nameof(projectSettings));

            string constFileName = projectSettings.CodeCheckWithSesamCore ? "SesamCore_const.jnl" : "Framework_const.jnl";
            int numberOfAdditionalJnlFiles = projectSettings.GetNumberOfAdditionalPostProcessingFiles();
            return Enumerable.Range(0, numberOfAdditionalJnlFiles + 1)
                      .Select(fileNumber => InputFileNameUtil.GenerateInputFileNameWithNumber(constFileName, fileNumber));
        }

        /// <summary>
        /// Accepts a name that matches either of the two const journal base names.
        /// </summary>
        public static bool IsPostProcessingConstJournalFile(string fileName)
        {
            return IsPostProcessingConstJournalFile(fileName, "Framework_const.jnl") ||
                   IsPostProcessingConstJournalFile(fileName, "SesamCore_const.jnl");
        }

        /// <summary>
        /// Example: "framework_CONST12.JNL" against "Framework_const.jnl" has the same extension
        /// when case is ignored, its stem starts with "Framework_const", and the remainder "12" is
        /// all digits, so the result is true. The exact base name also matches, because All over an
        /// empty remainder is true. "Framework_const_1.jnl" fails on "_1".
        /// </summary>
        public static bool IsPostProcessingConstJournalFile(string fileName, string constJournalFileName)
        {
            if (!string.Equals(Path.GetExtension(fileName), Path.GetExtension(constJournalFileName),
                    StringComparison.OrdinalIgnoreCase))
                return false;

            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
            string constFileNameWithoutExtension = Path.GetFileNameWithoutExtension(constJournalFileName);
            if (fileNameWithoutExtension.StartsWith(constFileNameWithoutExtension, StringComparison.OrdinalIgnoreCase))
            {
                return fileNameWithoutExtension.Substring(constFileNameWithoutExtension.Length).All(char.IsDigit);
            }
            return false;
        }

        /// <summary>
        /// Ensures the folder exists, resolves the target path through
        /// FileUtils.GetValidatedPathUnderRoot, and only then asks the factory for content. Every
        /// exception is logged with methodName and rethrown. The writer is closed in finally
        /// whether or not the write succeeded.
        /// </summary>
        private static void CopyTemplateJnlToFolder(string folder, string inputFileName, Func<string> templateFileContentFactory, string methodName)
        {
            lock (ThisLock)
            {
                StreamWriter? streamWriter = null;
                try
                {
                    FileUtils.EnsureDirectoryExists(folder);
                    string filePath = FileUtils.GetValidatedPathUnderRoot(folder, inputFileName);
                    // Returning here still passes through finally, where a null writer is simply
                    // skipped.
                    if (File.Exists(filePath))
                        return;
                    Log.Error($"Cannot find {filePath}. Getting {inputFileName} from resource.");
                    string templateFileContent = templateFileContentFactory();
                    // A null or empty template throws WindDataException before any file is opened,
                    // so no empty journal gets created.
                    if (string.IsNullOrEmpty(templateFileContent))
                    {
                        Log.Error(methodName + " Template file content is null");
                        throw new WindDataException("Template file content is null");
                    }
                    streamWriter = FileUtils.StreamWriterWithRetry(filePath, false);
                    streamWriter.Write(templateFileContent!);
                    streamWriter.Flush();
                }
                catch (Exception x)
                {
                    Log.Error(methodName + " Exception: ", x);
                    throw;
                }
                finally
                {
                    streamWriter?.Close();
                }
            }
        }

        /// <summary>
        /// Returns true only when the marker is present and no other keyword came before it.
        /// Otherwise msg names the problem. An empty or nonexistent path returns false without
        /// throwing, while read errors are logged and rethrown.
        /// </summary>
        public static bool IsInputFileContentOk(string filePath, out string msg)
        {
            msg = string.Empty;
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                msg = string.IsNullOrEmpty(filePath) ? "Missing file path." : $"The file '{filePath}' does not exist.";
                return false;
            }

            StreamReader? streamReader = null;

            try
            {
                streamReader = FileUtils.StreamWithRetry<StreamReader>(filePath);
                bool factoredResultCombinationsIsFound = false;
                bool selectLcFirstInFile = false;
                bool selectLoadCaseIsFound = false;
                bool lcStartIsFound = false;
                bool lcEndIsFound = false;
                bool runIsFound = false;

                // Remembers which of the four keywords appeared first in the file; it only picks
                // the error message below.
                string firstKeyWord = string.Empty;

                while (!streamReader.EndOfStream)
                {
                    string? line = streamReader.ReadLine();
                    // Blank lines and lines whose very first character is '%' are ignored, so
                    // keywords inside them do not count. A '%' after leading spaces does not make
                    // a line skipped.
                    if (string.IsNullOrEmpty(line) || line.StartsWith("%"))
                        continue;

                    if (line.Contains(FactoredResultCombinations))
                    {
                        factoredResultCombinationsIsFound = true;
                        // Recomputed at every occurrence, so the last occurrence decides. Example:
                        // marker, then RUN, then the marker again sets this to false. The marker
                        // is tested before the other keywords on the same line, so a line that
                        // holds both counts as marker-first.
                        selectLcFirstInFile = !selectLoadCaseIsFound && !lcStartIsFound && !lcEndIsFound && !runIsFound;
                    }

                    if (line.TrimStart().StartsWith(SelectLoadCase))
                    {
                        selectLoadCaseIsFound = true;
                        if (string.IsNullOrEmpty(firstKeyWord))
                            firstKeyWord = SelectLoadCase;
                    }

                    if (line.Contains(LcStart))
                    {
                        lcStartIsFound = true;
                        if (string.IsNullOrEmpty(firstKeyWord))
                            firstKeyWord = LcStart;
                    }

                    if (line.Contains(LcEnd))
                    {
                        lcEndIsFound = true;
                        if (string.IsNullOrEmpty(firstKeyWord))
                            firstKeyWord = LcEnd;
                    }

                    if (line.TrimStart().StartsWith(Run))
                    {
                        runIsFound = true;
                        if (string.IsNullOrEmpty(firstKeyWord))
                            firstKeyWord = Run;
                    }
                }

                if (!factoredResultCombinationsIsFound)
                {
                    msg = "'#FactoredResultCombinations#' is missing and must be specified.";
                    return false;
                }

                // The marker preceded every keyword, or no keyword appeared at all.
                if (selectLcFirstInFile)
                {
                    return true;
                }

                // From here the marker exists but something came before it; the message names
                // whichever keyword appeared earliest.
                if (selectLoadCaseIsFound && firstKeyWord == SelectLoadCase)
                {
                    msg = "'#FactoredResultCombinations#' must be specified before the line starting with 'SELECT LOAD-CASE'.";
                    return false;
                }
                
                if (lcStartIsFound && firstKeyWord == LcStart)
                {
                    msg = "'#FactoredResultCombinations#' must be specified before the line with '#LCSTART#'.";
                    return false;
                }
                
                if (lcEndIsFound && firstKeyWord == LcEnd)
                {
                    msg = "'#FactoredResultCombinations#' must be specified before the line with '#LCEND#'.";
                    return false;
                }

                if (runIsFound && firstKeyWord == Run)
                {
                    msg = "'#FactoredResultCombinations#' must be specified before the line starting with 'RUN'.";
                    return false;
                }

                msg = "'#FactoredResultCombinations#' must be specified and placed before 'SELECT LOAD-CASE', '#LCSTART#', '#LCEND#' and 'RUN'.";
                return false;
            }
            catch (Exception x)
            {
                Log.Error("IsInputFileContentOk Exception: ", x);
                throw;
            }
            finally
            {
                streamReader?.Close();
            }
        }
        
        /// <summary>
        /// Checks the framework const journal and its numbered siblings.
        /// </summary>
        public static bool AreFrameworkFilesOk(string projectFolderPath, int noOfAdditionalJnlFiles, bool checkLoadFactorContent, bool checkExistence, out string message)
        {
            return AreJnlFilesOk(projectFolderPath, "Framework_const.jnl", noOfAdditionalJnlFiles,
                checkLoadFactorContent, checkExistence, out message);
        }

        public static bool AreSesamCoreFilesOk(string projectFolderPath, int noOfAdditionalJnlFiles, bool checkLoadFactorContent, bool checkExistence, out string message)
        {
            message = string.Empty;
            return true;
        }

        /// <summary>
        /// An empty projectFolderPath returns false with an empty message. When checkExistence is
        /// false, absent files are neither reported nor content-checked. Content is checked only on
        /// files that exist, and only when checkLoadFactorContent is set.
        /// </summary>
        private static bool AreJnlFilesOk(string projectFolderPath, string constFileName, int noOfAdditionalJnlFiles,
            bool checkLoadFactorContent, bool checkExistence, out string message)
        {
            // The caller's name is read from the stack frame one level up.
            Log.Info(
                $"{nameof(AreFrameworkFilesOk)}" +
                $"{Environment.NewLine} >>coming from {new StackFrame(1).GetMethod()?.Name}" +
                $"{Environment.NewLine}                            {projectFolderPath}" +
                $"{Environment.NewLine}   noOfAdditionalJnlFiles:  {noOfAdditionalJnlFiles}" +
                $"{Environment.NewLine}   checkLoadFactorContent:  {checkLoadFactorContent}" +
                $"{Environment.NewLine}   checkExistence:          {checkExistence}");

            var missingFiles = new List<string>();
            message = string.Empty;
            var accessibleFiles = new List<string>();
            bool missingOrIncorrectContent = false;

            if (string.IsNullOrEmpty(projectFolderPath))
            {
                missingOrIncorrectContent = true;
            }
            else
            {
                string filePath = FileUtils.GetValidatedPathUnderRoot(projectFolderPath, constFileName);
                if (!File.Exists(filePath))
                {
                    if (checkExistence)
                    {
                        missingFiles.Add(constFileName);
                        missingOrIncorrectContent = true;
                    }
                }
                else
                {
                    accessibleFiles.Add(filePath);
                }

                // Additional files are numbered from 1, so N = 2 checks the base file plus numbers
                // 1 and 2.
                for (int i = 0; i < noOfAdditionalJnlFiles; i++)
                {
                    string additionalConstFileName = InputFileNameUtil.GenerateInputFileNameWithNumber(constFileName, i + 1);
                    filePath = FileUtils.GetValidatedPathUnderRoot(projectFolderPath, additionalConstFileName);
                    if (!File.Exists(filePath))
                    {
                        if (checkExistence)
                        {
                            missingFiles.Add(additionalConstFileName);
                            missingOrIncorrectContent = true;
                        }
                    }
                    else
                    {
                        accessibleFiles.Add(filePath);
                    }
                }
            }

            // Two missing files produce "Missing file(s):", then "  - a" and "  - b", each on a
            // new line.
            foreach (var missingFile in missingFiles)
            {
                if (string.IsNullOrEmpty(message))
                {
                    message += "Missing file(s):";
                }

                message += Environment.NewLine;
                message += $"  - {missingFile}";
            }

            // Puts one blank line between the missing-file section and the error section, and
            // writes the error header once. The flag is reset after its first use.
            bool reportedMissingFiles = missingFiles.Any();
            bool printedErrorHeader = false;
            foreach (var filePath in accessibleFiles)
            {
                // Exceptions thrown by the content check are not caught here and leave this
                // method.
                if (checkLoadFactorContent && !IsInputFileContentOk(filePath, out string contentMessage))
                {
                    if (reportedMissingFiles)
                    {
                        message += Environment.NewLine;
                        message += Environment.NewLine;
                        reportedMissingFiles = false;
                    }

                    if (!printedErrorHeader)
                    {
                        message += "File(s) with errors:";
                        printedErrorHeader = true;
                    }

                    message += Environment.NewLine;
                    message += $"  - {Path.GetFileName(filePath)}: {contentMessage}";
                    missingOrIncorrectContent = true;
                }
            }

            return !missingOrIncorrectContent;
        }
    }
}
