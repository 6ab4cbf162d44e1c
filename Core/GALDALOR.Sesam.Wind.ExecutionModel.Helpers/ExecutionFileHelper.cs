/*
 * Deletes, finds, checks, copies and edits the files of a wind load case, working in its working,
 * project and post-processing folders. Pattern deletion builds an exclude list once, turns each
 * file pattern into a regular expression and walks the directory tree with an explicit stack,
 * skipping links, so each deletion pass runs over the files that exist at that moment. Result-file
 * lookups try a fixed order of candidate names and return a bare name or an empty string rather
 * than throwing. The superelement methods form a chain: the structure file is copied into the
 * working directory, ModifyForSuperelement adds cards and yields ids, and
 * AddBntrcosForSuperelement consumes those ids. The two append methods that work on section T1
 * files strip the closing IEND card, write new lines and put IEND back at the end.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.DamageResults;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.FEMFile;
using MELVENIX.Sesam.Wind.Helpers.Math;
using MELVENIX.Sesam.Wind.InputCreator.Sestra.InputFile;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.ModifyInputFiles;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using static MELVENIX.Sesam.Wind.Helpers.File.FileUtils;

namespace GALDALOR.Sesam.Wind.ExecutionModel.Helpers
{
    /// <summary>
    /// Stateless static helpers; ThisLock is the only state shared between calls, and it only
    /// serialises writing the framework journal template.
    /// </summary>
    public static class ExecutionFileHelper
    {
        /// <summary>
        /// One logger for the whole class, created from the declaring type of the static
        /// initializer.
        /// </summary>
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Guards the exists-then-write step of the journal template copy so two threads in this
        /// process cannot both find the file missing and both write it.
        /// </summary>
        private static readonly object ThisLock = new object();
        /// <summary>
        /// Wildcard in the user-facing file patterns, also used to build Directory.GetFiles search
        /// patterns such as "*_F*.SIN".
        /// </summary>
        private const string FilePatternAsterisk = "*";
        /// <summary>
        /// Digit placeholder in file patterns; ConvertFilePatternToRegex turns it into one or more
        /// digits, so "R#.SIN" matches "R1.SIN" and "R12.SIN".
        /// </summary>
        private const string FilePatternNumber = "#";

        /// <summary>
        /// Entry point that fixes the deletion root from the given folder, so every later path
        /// check is made against that folder. Returns true when some pattern caused an error; a
        /// null or empty path gives false with nothing deleted.
        /// </summary>
        public static bool DeleteFilesAccordingToPatterns(string path, IEnumerable<string> filePatterns, List<string> fileExcludeNames, string folderPatternSpecification)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // The full path is both the root and the starting folder, so nothing outside this
            // folder's tree is reached through the second overload.
            var trustedRoot = Path.GetFullPath(path);
            return DeleteFilesAccordingToPatterns(trustedRoot, trustedRoot, filePatterns, fileExcludeNames, folderPatternSpecification);
        }

        /// <summary>
        /// Deletes, under path, every file matching any pattern and not excluded, plus whole
        /// folders named by patterns that begin with folderPatternSpecification. Early false
        /// returns mean nothing was done; afterwards the result is true only if some deletion or
        /// pattern failed.
        /// </summary>
        public static bool DeleteFilesAccordingToPatterns(string trustedRoot, string path, IEnumerable<string> filePatterns, List<string> fileExcludeNames, string folderPatternSpecification)
        {
            if (string.IsNullOrEmpty(trustedRoot) || string.IsNullOrEmpty(path))
            {
                return false;
            }

            // Every path used below is derived from safePath, the result of checking path against
            // trustedRoot, not from the raw argument.
            var safePath = FileUtils.GetValidatedPathUnderRoot(trustedRoot, path);
            if (!Directory.Exists(safePath))
            {
                return false;
            }

            if (filePatterns == null)
            {
                return false;
            }

            // Exclude names are resolved once, before any deletion, and lower-cased so
            // FileIsInExcludeList can compare against lower-cased file names.
            List<string> excludeFiles = new List<string>();

            if (fileExcludeNames != null)
            {
                // Entries with a directory part come back as "sub\name" relative to safePath; bare
                // entries come back as file names found anywhere in the tree.
                var excludeFilesBasedOnPatterns = GetExcludeFilesBasedOnPatterns(trustedRoot, safePath, fileExcludeNames);
                foreach (var fileExcludeName in excludeFilesBasedOnPatterns)
                {
                    excludeFiles.Add(fileExcludeName.ToLower());
                }
            }

            var hasErrors = false;
            foreach (var filePattern in filePatterns)
            {
                try
                {
                    // Folder patterns. With a specification of "DIR:" the pattern "DIR: temp"
                    // names the folder "temp" under safePath, which is deleted with all its
                    // content. Replace removes every occurrence of the specification, not only the
                    // leading one.
                    if (!string.IsNullOrEmpty(folderPatternSpecification) && filePattern.StartsWith(folderPatternSpecification))
                    {
                        var folderName = filePattern.Replace(folderPatternSpecification, string.Empty).Trim();
                        var validatedFolderPath = FileUtils.GetValidatedPathUnderRoot(safePath, folderName);
                        if (Directory.Exists(validatedFolderPath))
                        {
                            Directory.Delete(validatedFolderPath, true);
                        }
                        // A folder pattern never reaches the file regex, whether or not the folder
                        // existed.
                        continue;
                    }

                    var regex = ConvertFilePatternToRegex(filePattern);
                    // The delete call sits left of || so it runs for every pattern; with hasErrors
                    // on the left, one error would skip all later patterns.
                    hasErrors = DeleteAllFilesRegex(trustedRoot, safePath, regex, excludeFiles) || hasErrors;
                }
                catch (Exception exception)
                {
                    // An exception from one pattern, such as a failed folder delete, is logged and
                    // recorded, and the loop goes on with the next pattern.
                    Log.Error("Exception in DeleteFilesAccordingToPatterns => ", exception);
                    hasErrors = true;
                }
            }

            return hasErrors;
        }

        /// <summary>
        /// Public form that treats path as its own root; returns bare file names for bare patterns
        /// and "dir\name" entries for patterns with a directory part, without duplicates.
        /// </summary>
        public static List<string> GetExcludeFilesBasedOnPatterns(string path, List<string> filePatterns)
        {
            return GetExcludeFilesBasedOnPatterns(path, path, filePatterns);
        }

        /// <summary>
        /// Resolves exclude patterns to concrete names. For "sub\*.log" only the files directly in
        /// "sub" are listed and returned as "sub\a.log"; for "*.log" the whole tree under path is
        /// searched and only names are kept, so a name excludes that file in any folder.
        /// </summary>
        private static List<string> GetExcludeFilesBasedOnPatterns(string trustedRoot, string path, List<string> filePatterns)
        {
            var filesMatchingPatterns = new List<string>();
            foreach (var filePattern in filePatterns)
            {
                var fileName = Path.GetFileName(filePattern);
                // Only the platform separator counts, so on Windows "sub/a.log" is treated as a
                // bare pattern.
                if (filePattern.Contains(Path.DirectorySeparatorChar))
                {
                    var directoryName = Path.GetDirectoryName(filePattern);
                    var filesMatchingPattern = GetFilesMatchingPatternInSubDirectory(trustedRoot, path, directoryName, fileName);
                    foreach (var fileInExcludeList in filesMatchingPattern)
                    {
                        // The directory part is put back so FileIsInExcludeList can rebuild the
                        // full path from the deletion root.
                        var fileToInclude = Path.Combine(directoryName, fileInExcludeList);
                        if (!filesMatchingPatterns.Contains(fileToInclude))
                        {
                            filesMatchingPatterns.Add(fileToInclude);
                        }
                    }
                    continue;
                }
                var regex = ConvertFilePatternToRegex(filePattern);
                // The tree is walked once per bare pattern; the enumeration is lazy, so listing
                // happens during this loop.
                foreach (var matchedFile in GetFilesInValidatedDirectories(trustedRoot, path))
                {
                    if (regex.IsMatch(matchedFile.Name))
                    {
                        if (!filesMatchingPatterns.Contains(matchedFile.Name))
                        {
                            filesMatchingPatterns.Add(matchedFile.Name);
                        }
                    }
                }
            }
            return filesMatchingPatterns;
        }

        /// <summary>
        /// Lists the names of files directly in root\subDirectoryName that match filePattern,
        /// without recursion; an empty root or directory name, or a missing folder, gives an empty
        /// list.
        /// </summary>
        private static List<string> GetFilesMatchingPatternInSubDirectory(string trustedRoot, string root, string subDirectoryName, string filePattern)
        {
            var filesMatchingPattern = new List<string>();
            if (string.IsNullOrEmpty(root) || string.IsNullOrEmpty(subDirectoryName))
            {
                return filesMatchingPattern;
            }
            var regex = ConvertFilePatternToRegex(filePattern);
            var rootPath = Path.Combine(root, subDirectoryName);
            // The combined path is checked against trustedRoot, so a directory part such as
            // "..\other" goes through the same check as every other path.
            var safeRootPath = FileUtils.GetValidatedPathUnderRoot(trustedRoot, rootPath);
            if (!Directory.Exists(safeRootPath))
            {
                return filesMatchingPattern;
            }

            var subDirectories = new DirectoryInfo(safeRootPath);
            foreach (var fileFilter in subDirectories.GetFiles($"{FilePatternAsterisk}.{FilePatternAsterisk}", SearchOption.TopDirectoryOnly))
            {
                if (regex.IsMatch(fileFilter.Name))
                {
                    if (!filesMatchingPattern.Contains(fileFilter.Name))
                    {
                        filesMatchingPattern.Add(fileFilter.Name);
                    }
                }
            }
            return filesMatchingPattern;
        }

        /// <summary>
        /// Lazy depth-first walk of the tree under path. Each popped directory is checked against
        /// trustedRoot before listing; files with the reparse-point attribute and linked
        /// directories are skipped, so the walk does not follow links to other places or loop
        /// through them.
        /// </summary>
        private static IEnumerable<FileInfo> GetFilesInValidatedDirectories(string trustedRoot, string path)
        {
            var directoriesToProcess = new Stack<string>();
            directoriesToProcess.Push(path);

            while (directoriesToProcess.Count > 0)
            {
                // Checked on pop rather than on push, so the start path and every subdirectory
                // found pass through the same check before their content is read.
                var currentDirectoryPath = FileUtils.GetValidatedPathUnderRoot(trustedRoot, directoriesToProcess.Pop());
                var directory = new DirectoryInfo(currentDirectoryPath);

                foreach (var file in directory.GetFiles())
                {
                    if ((file.Attributes & FileAttributes.ReparsePoint) != 0)
                    {
                        continue;
                    }

                    yield return file;
                }

                foreach (var subDirectory in directory.GetDirectories())
                {
                    if (IsDirectoryLink(subDirectory))
                    {
                        continue;
                    }

                    // A stack gives last-in-first-out order, so the last subdirectory listed is
                    // walked first; callers get the same set of files but must not rely on order.
                    directoriesToProcess.Push(subDirectory.FullName);
                }
            }
        }

        /// <summary>
        /// Turns a file pattern into a case-insensitive regex. "*.txt" becomes "^[\w\-\.
        /// =]+\.txt$"; "R#.SIN" becomes "^R[0-9]+\.SIN$"; "out_*" becomes "^out_[\w\-\. =]*$".
        /// Characters other than ".", "#" and "*" pass into the regex unchanged.
        /// </summary>
        public static Regex ConvertFilePatternToRegex(string filePattern)
        {
            // A pattern with no "*" and no extension is used as a raw, unanchored regex: "core"
            // matches any name containing "core", and "#" is not converted in this branch.
            if (!filePattern.Contains(FilePatternAsterisk) && !System.IO.Path.HasExtension(filePattern))
            {
                return new Regex(filePattern, RegexOptions.IgnoreCase);
            }

            var regexPattern = filePattern;
            // Dots are escaped first; the class inserted for "*" contains "\." already, and
            // escaping afterwards would corrupt it.
            regexPattern = regexPattern.Replace(".", @"\.");
            regexPattern = regexPattern.Replace(FilePatternNumber, @"[0-9]+");
            regexPattern = regexPattern.Replace(FilePatternAsterisk, @"[\w\-\. =]+");

            // After the wildcard replacement the last character is the "+" of the class, so with
            // "*" at that index the trailing wildcard may also match no characters: "out_*" then
            // matches "out_" itself.
            if (filePattern.EndsWith(FilePatternAsterisk))
            {
                int lastElementIndex = regexPattern.Length - 1;
                regexPattern = regexPattern.ReplaceAtIndex(lastElementIndex, '*');
            }

            // Anchoring makes the whole name match, so "*.log" does not match "a.log.bak".
            regexPattern = $"^{regexPattern}$";
            return new Regex(regexPattern, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Returns true when fileName matches at least one regex and is not an exact,
        /// case-insensitive exclude name. Empty names and a null or empty regex list give false;
        /// exclude entries are plain names, never patterns.
        /// </summary>
        public static bool FileMatchesPattern(string fileName, List<Regex> filePatterns, List<string> fileExcludeNames)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            if (filePatterns == null || !filePatterns.Any())
            {
                return false;
            }

            if (fileExcludeNames != null)
            {
                if (fileExcludeNames.Any(fileExcludeName => string.Equals(fileName, fileExcludeName, StringComparison.OrdinalIgnoreCase)))
                {
                    return false;
                }
            }
            return filePatterns.Any(filePattern => filePattern.IsMatch(fileName));
        }

        /// <summary>
        /// Deletes matching, non-excluded files in path and all its subdirectories, skipping links
        /// as GetFilesInValidatedDirectories does. Returns true if some file could not be deleted;
        /// false covers both full success and a missing path or null regex.
        /// </summary>
        private static bool DeleteAllFilesRegex(string trustedRoot, string path, Regex regex, List<string> fileExcludeNames)
        {
            const string methodName = "DeleteAllFilesRegex";
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path) || regex == null)
            {
                return false;
            }

            bool hasErrors = false;

            var directoriesToProcess = new Stack<string>();
            directoriesToProcess.Push(path);

            while (directoriesToProcess.Count > 0)
            {
                // Each directory is checked against trustedRoot before its files are listed,
                // including the start path.
                var currentDirectory = new DirectoryInfo(FileUtils.GetValidatedPathUnderRoot(trustedRoot, directoriesToProcess.Pop()));
                foreach (var fileInfo in currentDirectory.GetFiles())
                {
                    if ((fileInfo.Attributes & FileAttributes.ReparsePoint) != 0)
                    {
                        continue;
                    }
                    // The exclude check receives path, the top of this walk, as its root, so
                    // "sub\a.log" in the exclude list refers to path\sub\a.log.
                    if (!regex.IsMatch(fileInfo.Name) || FileIsInExcludeList(fileInfo, path, fileExcludeNames))
                    {
                        continue;
                    }
                    // The long form of the path is used only for deleting; logging and the lock
                    // check use the plain full name.
                    var filePathToDelete = FileUtils.GetLongPathIfNeeded(fileInfo.FullName);
                    try
                    {
                        File.Delete(filePathToDelete);

                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"{methodName}; File '{fileInfo.FullName}' deleted");
                        }
                    }
                    catch (Exception exception)
                    {
                        // A failed delete is retried once if the file becomes free; this may block
                        // the thread for up to about twenty seconds per file.
                        var deletedAfterWait = WaitAndCheckIfFileCanBeDeleted(fileInfo.FullName);
                        if (deletedAfterWait)
                        {
                            // A failure of this second delete is recorded as an error, and the
                            // walk goes on with the remaining files.
                            try
                            {
                                File.Delete(filePathToDelete);
                                Log.Debug($"{methodName}; File '{fileInfo.FullName}' deleted");
                            }
                            catch (Exception retryException)
                            {
                                Log.Debug($"Exception in {methodName} => ", retryException);
                                hasErrors = true;
                            }
                        }
                        else
                        {
                            // The file stayed locked, or was never openable, so the first
                            // exception is the one logged.
                            Log.Debug($"Exception in {methodName} => ", exception);
                            hasErrors = true;
                        }
                    }
                }

                // Subdirectories are listed after the files of the current one are handled, so a
                // delete failure never stops the descent.
                foreach (var subDirectory in currentDirectory.GetDirectories())
                {
                    if (IsDirectoryLink(subDirectory))
                    {
                        continue;
                    }

                    directoriesToProcess.Push(subDirectory.FullName);
                }
            }

            return hasErrors;
        }

        /// <summary>
        /// Treats a directory as a link when it resolves to a target, reports a link target or
        /// carries the reparse-point attribute. Refresh drops cached attributes first; when the
        /// state cannot be read the directory is reported as a link and therefore skipped.
        /// </summary>
        private static bool IsDirectoryLink(DirectoryInfo directory)
        {
            try
            {
                directory.Refresh();
                return directory.ResolveLinkTarget(false) != null
                    || directory.LinkTarget != null
                    || (directory.Attributes & FileAttributes.ReparsePoint) != 0;
            }
            catch (Exception exception)
            {
                Log.Debug($"Could not determine whether directory '{directory.FullName}' is a symbolic link or junction. Skipping it.", exception);
                return true;
            }
        }

        /// <summary>
        /// Decides whether a file found during deletion is excluded. excludeFiles holds lower-cased
        /// bare names and "dir\name" entries; bare names exclude by name in any folder, entries
        /// with a directory exclude only that file under root.
        /// </summary>
        private static bool FileIsInExcludeList(FileInfo fileToCheck, string root, List<string> excludeFiles)
        {
            var fileNameToCheck = fileToCheck.Name.ToLower();
            // Cheap pre-filter: if no entry ends with the name, neither rule below can match;
            // "sub\a.log" and "a.log" both pass for a file named "a.log".
            if (!excludeFiles.Any(f => f.EndsWith(fileNameToCheck)))
            {
                return false;
            }

            // When all exclude entries are bare names, an exact match on the name decides.
            if (!excludeFiles.Any(f => f.Contains(Path.DirectorySeparatorChar)))
            {
                return excludeFiles.Contains(fileNameToCheck);
            }

            foreach (var fileName in excludeFiles)
            {
                // Mixed lists: a bare entry still wins by exact name before the path rule is
                // tried.
                if (!fileName.Contains(Path.DirectorySeparatorChar) && fileName == fileNameToCheck)
                {
                    return true;
                }
                // An entry starting with "." such as ".\a.log" is reduced to its file name, so it
                // matches root\a.log only; other entries are joined to root as they are.
                var fileNameInExcludeList = fileName.StartsWith(".") ? Path.GetFileName(fileName) : fileName;
                var sameFile = Path.Combine(root, fileNameInExcludeList);

                // The comparison ignores case, since the entries were lower-cased while FullName
                // keeps the disk's casing.
                if (string.Equals(fileToCheck.FullName, sameFile, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Polls up to ten times, sleeping two seconds after each failed check, and returns true as
        /// soon as the file opens exclusively; the worst case is 10 × 2000 ms = 20 s before false.
        /// A missing file counts as locked, so it also takes the full time.
        /// </summary>
        private static bool WaitAndCheckIfFileCanBeDeleted(string fileName)
        {
            const int maxNumberOfRetries = 10;
            const int millisecondDelayBetweenRetry = 2000;
            for (var i = 1; i <= maxNumberOfRetries; ++i)
            {
                if (!IsFileLocked(fileName))
                {
                    return true;
                }
                Thread.Sleep(TimeSpan.FromMilliseconds(millisecondDelayBetweenRetry));
            }

            return false;
        }

        /// <summary>
        /// Deletes, in path only, without subdirectories, the files matching each search pattern
        /// such as "*.tmp". The first exception ends the whole method, so files not yet reached
        /// stay in place, and the failure is only logged at debug level.
        /// </summary>
        public static void DeleteAllFilesOfCertainTypes(string path, IEnumerable<string> fileSuffixes)
        {
            var methodName = string.Empty;

            try
            {
                if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                {
                    return;
                }

                foreach (var suffix in fileSuffixes)
                {
                    var filesWithSpecificSuffix = new DirectoryInfo(path).GetFiles(suffix);
                    foreach (var fileInfo in filesWithSpecificSuffix)
                    {
                        File.Delete(fileInfo.FullName);

                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"{methodName}; File '{fileInfo.FullName}' deleted");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Debug($"Exception in {methodName} => ", exception);
            }
        }

        /// <summary>
        /// Extension on a path string: true when the file cannot be opened for reading with no
        /// sharing, which covers files in use, files that do not exist and an empty name.
        /// </summary>
        public static bool IsFileLocked(this string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return true;
            }

            FileStream stream = null;

            try
            {
                var file = new FileInfo(fileName);
                // FileShare.None makes the open fail while any other handle is open, not only a
                // writer; the stream is closed at once since only the open matters.
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (Exception)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }

            //file is not locked
            return false;
        }

        /// <summary>
        /// Throws on the first search pattern with no match among the files directly in the working
        /// directory; later patterns are not checked.
        /// </summary>
        public static void CheckTheseFilePatternsForExistenceAndThrowExceptionWhenFileNotFound(SesamWindLoadcase loadCase, List<string> filePatterns)
        {
            foreach (var filePattern in filePatterns)
            {
                if (!Directory.GetFiles(loadCase.WorkingDirectory, filePattern).Any())
                {
                    throw new ApplicationException($"Expected output file not found for {filePattern}");
                }
            }
        }

        /// <summary>
        /// Searches with the plain text "ERROR" instead of the default "*** ERROR", so any line
        /// containing "error" in any case fails the check; the message carries the first such line.
        /// </summary>
        public static void CheckTheseFilesForErrorAndThrowExceptionWhenErrorTextFound(SesamWindLoadcase loadCase, List<string> filesToCheckForErrorList)
        {
            foreach (var fileToCheckForError in filesToCheckForErrorList)
            {
                var errorMessage = LisFileContainsErrorText(loadCase, fileToCheckForError, "ERROR");
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    throw new ApplicationException($"Error reported in {fileToCheckForError}: {errorMessage}");
                }
            }
        }

        /// <summary>
        /// Returns the first line containing errorText, compared in upper case, or null when none
        /// does; on a read failure the result of Log.Debug for the exception is returned, so
        /// callers that test for a non-empty string also react to that.
        /// </summary>
        public static string LisFileContainsErrorText(SesamWindLoadcase loadCase, string lisFile, string errorText = "*** ERROR")
        {
            try
            {
                // lisFile is checked against the working directory, so only files below it are
                // read.
                var safePath = FileUtils.GetValidatedPathUnderRoot(loadCase.WorkingDirectory, lisFile);
                return File
                    .ReadLines(safePath)
                    .FirstOrDefault(line => line.ToUpperInvariant().Contains(errorText.ToUpperInvariant()));
            }
            catch (Exception exception)
            {
                return Log.Debug(exception);
            }
        }

        /// <summary>
        /// Returns the text after errorText on the first line containing it. For "  score Error:
        /// bad mesh " the match index plus the 12 characters of the default text points past the
        /// colon, and the trimmed rest is "bad mesh". No match gives an empty string.
        /// </summary>
        public static string SCoreMlgContainsErrorText(SesamWindLoadcase loadCase, string mlgFile, string errorText = "score Error:")
        {
            try
            {
                var safePath = FileUtils.GetValidatedPathUnderRoot(loadCase.WorkingDirectory, mlgFile);
                var lineContainingErrorText = File
                    .ReadLines(safePath)
                    .FirstOrDefault(line => line.ToUpperInvariant().Contains(errorText.ToUpperInvariant()));

                if (lineContainingErrorText == null)
                {
                    return string.Empty;
                }

                // The line was found by an upper-cased Contains, so the ignore-case IndexOf finds
                // the same text and never returns -1 here.
                int index = lineContainingErrorText.IndexOf(errorText, StringComparison.OrdinalIgnoreCase) + errorText.Length;
                return lineContainingErrorText.Substring(index).Trim();
            }
            catch (Exception exception)
            {
                return Log.Debug(exception);
            }
        }

        /// <summary>
        /// Returns true, meaning the run did not finish, when no line contains "completed" in any
        /// case or the file cannot be read; false only when such a line exists.
        /// </summary>
        public static bool BladedTeFileContainsErrorText(SesamWindLoadcase loadCase, string teFile)
        {
            try
            {
                var safePath = FileUtils.GetValidatedPathUnderRoot(loadCase.WorkingDirectory, teFile);
                var completedText = File
                    .ReadLines(safePath)
                    .Any(line => line.ToLowerInvariant().Contains("completed"));

                return !completedText;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Writes the framework journal template to the project's journal path when no file is
        /// there yet; an existing file is never overwritten. Any failure, including empty template
        /// content, is logged and rethrown to the caller.
        /// </summary>
        public static void CopyTemplateFrameworkJnlToProjectFolderIfNotAlreadyExists(SesamWindLoadcase lc)
        {
            //lock is here to avoid race conditions between several processes trying set up framework in parallel for streams
            lock (ThisLock)
            {
                StreamWriter streamWriter = null;
                try
                {
                    // The journal file name is checked against the project directory before
                    // anything is written.
                    string destination = FileUtils.GetValidatedPathUnderRoot(lc.ProjectDirectory, lc.FrameworkJournalFile);

                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug("CopyTemplateFrameworkJnlToProjectFolderIfNotAlreadyExists; Copy to: " + destination);
                    }

                    //do not override here
                    if (!File.Exists(destination))
                    {
                        //This method gets a string to write to destination not Stream (not subject for code analysis)
                        var jnlFileContent = MELVENIX.Sesam.Wind.InputCreator.FrameworkInputFile.JnlTemplateFileContent();
                        // Empty content is an error rather than an empty journal, so no
                        // zero-length file is left for later runs to accept as existing.
                        if (string.IsNullOrEmpty(jnlFileContent))
                        {
                            Log.Error("CopyTemplateFrameworkJnlToProjectFolderIfNotAlreadyExists Template file content is null");
                            throw new MELVENIX.Sesam.Wind.Common.WindDataException("Template file content is null");
                        }

                        // The second argument false makes the writer create or replace the file
                        // instead of appending, which matters only if the file appeared after the
                        // Exists check.
                        streamWriter = FileUtils.StreamWriterWithRetry(destination, false);
                        streamWriter.Write(jnlFileContent);
                        streamWriter.Flush();
                    }
                }
                catch (Exception exception)
                {
                    Log.Error("CopyTemplateFrameworkJnlToProjectFolderIfNotAlreadyExists Exception: ", exception);
                    throw;
                }
                finally
                {
                    if (streamWriter != null)
                    {
                        streamWriter.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Counts superelement points: the interface point plus every other BNBCD point found in
        /// GCOORD cards. With three BNBCD cards, one at the interface and two others with GCOORD
        /// cards, the result is 1 + 2 = 3. Every failure or missing file gives 0.
        /// </summary>
        public static int GetNumberOfOfSuperElementPoints(SesamWindLoadcase lc)
        {
            // Reads the copy of the structure file in the working directory, not the original, so
            // CopyStructureFileToWaveWindCombinationDirectory must have run first.
            var t1File = GetPathToT1_FEM(lc);
            if (string.IsNullOrEmpty(t1File))
            {
                return 0;
            }

            try
            {
                if (GetSuperElementData(lc, t1File, out var interfacePoint, out var otherSuperelementPoints))
                {
                    var numberOfPoints = 0;
                    if (interfacePoint != null)
                    {
                        numberOfPoints = 1;
                    }
                    if (otherSuperelementPoints != null)
                    {
                        numberOfPoints = numberOfPoints + otherSuperelementPoints.Count;
                    }
                    return numberOfPoints;
                }
                return 0;
            }
            catch (Exception exception)
            {
                Log.Error("GetNumberOfOfSuperElementPoints Exception: ", exception);
                return 0;
            }
        }

        /// <summary>
        /// Returns the full path of the structure file's name inside the working directory, or null
        /// when a path is empty or that copy does not exist.
        /// </summary>
        private static string GetPathToT1_FEM(SesamWindLoadcase lc)
        {
            if (string.IsNullOrEmpty(lc.StructureFilePath) || string.IsNullOrEmpty(lc.WorkingDirectory))
            {
                return null;
            }

            var structureFileName = Path.GetFileName(lc.StructureFilePath);
            var workingDirectory_structurePath = FileUtils.GetValidatedPathUnderRoot(lc.WorkingDirectory, structureFileName);
            if (!File.Exists(workingDirectory_structurePath))
            {
                return null;
            }

            return workingDirectory_structurePath;
        }

        /// <summary>
        /// Copies the load case's structure file into its working directory under the same name; by
        /// default an existing copy is replaced.
        /// </summary>
        public static bool CopyStructureFileToWaveWindCombinationDirectory(SesamWindLoadcase lc, bool overwrite = true)
        {
            return CopyFileToWaveWindCombinationDirectory(lc.StructureFilePath, lc.WorkingDirectory, overwrite);
        }

        /// <summary>
        /// Copies a file into destinationDirectory under its own name, creating the directory if
        /// needed. Bad arguments throw ArgumentException; the returned bool is the result of the
        /// copy, or true when the copy is skipped.
        /// </summary>
        public static bool CopyFileToWaveWindCombinationDirectory(string sourceFilePath, string destinationDirectory, bool overwrite = true)
        {
            var methodName = string.Empty;
            if (Log.IsDebugEnabled)
            {
                methodName = "CopyFileToWaveWindCombinationDirectory";
                Log.Debug($"{methodName ?? ""}");
            }
            if (sourceFilePath == null)
            {
                throw new ArgumentException("Source file path is null.");
            }
            if (string.IsNullOrWhiteSpace(sourceFilePath))
            {
                throw new ArgumentException("Source file path is empty.");
            }
            if (!File.Exists(sourceFilePath))
            {
                throw new ArgumentException("Source file does not exist. [" + sourceFilePath + "]");
            }
            if (string.IsNullOrWhiteSpace(destinationDirectory))
            {
                throw new ArgumentException("Destination file path not valid.");
            }

            var sourceFileName = Path.GetFileName(sourceFilePath);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{methodName}; {nameof(sourceFileName)}: {sourceFileName}");
            }

            FileUtils.EnsureDirectoryExists(destinationDirectory);
            var destinationFilePath = FileUtils.GetValidatedPathUnderRoot(destinationDirectory, sourceFileName);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{methodName}; destinationPath: {destinationFilePath}");
            }

            // "|" evaluates both sides and binds tighter than "?:", so the copy runs when the
            // destination is missing or overwrite is true. With overwrite false and the file
            // present, true is returned and nothing is copied.
            return !File.Exists(destinationFilePath) | overwrite ? CopyAndSetNormalAttributes(sourceFilePath, destinationDirectory, destinationFilePath) : true;
        }

        /// <summary>
        /// Prepares the working copy of the structure file as a superelement. The file is first
        /// saved as "&lt;name&gt;_orig" and both paths go to AddBnbcdAndBndofCards, which reports
        /// the changed BNBCD ids in idsOfUpdatedBnbcd. Returns the bare file name on success and an
        /// empty string on any failure.
        /// </summary>
        public static string ModifyForSuperelement(SesamWindLoadcase lc, double gravity, bool addBntrcos, out List<int> idsOfUpdatedBnbcd)
        {
            idsOfUpdatedBnbcd = null;
            try
            {
                var fileName = Path.GetFileName(lc.StructureFilePath);
                var sourceFile = FileUtils.GetValidatedPathUnderRoot(lc.WorkingDirectory, fileName);
                // For workingDir\model.FEM the saved copy is workingDir\model.FEM_orig; an earlier
                // "_orig" is replaced, because CopyAndSetNormalAttributes deletes it first.
                var newDestinationFile = sourceFile + "_orig";
                // The result of this copy is not checked. If it fails, AddBnbcdAndBndofCards cannot
                // read the missing "_orig" file and returns false, so the method returns an empty
                // string.
                CopyAndSetNormalAttributes(sourceFile, lc.WorkingDirectory, newDestinationFile);
                // The _orig copy is passed first and the working file fourth; the ids that come
                // out are meant for AddBntrcosForSuperelement, which must run afterwards on the
                // same file.
                if (!ModelFile.AddBnbcdAndBndofCards(
                    newDestinationFile,
                    lc.WindMergeData.InterfaceNodeInternalNodeNumber,
                    gravity,
                    sourceFile,
                    lc.ConvertFormat,
                    lc.UpdateBnbcdForSuperElement,
                    !lc.RunBHawCEigenvalueLoadCase,
                    addBntrcos,
                    out idsOfUpdatedBnbcd))
                {
                    return string.Empty;
                }

                // The working file's read-only flag is cleared so later steps can change or
                // replace it.
                SetFileAttributeToNormal(sourceFile);
                return fileName;
            }
            catch (Exception exception)
            {
                Log.Error("Exception in:ModifyForSuperelement => ", exception);
                return string.Empty;
            }
        }

        /// <summary>
        /// Adds BNTRCOS cards to the working copy of the structure file for the BNBCD ids returned
        /// by ModifyForSuperelement; those ids are passed on exactly as given.
        /// </summary>
        public static bool AddBntrcosForSuperelement(SesamWindLoadcase lc, List<int> idsOfUpdatedBnbcd)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("AddBntrcosForSuperelement");
            }
            try
            {
                var fileName = Path.GetFileName(lc.StructureFilePath);
                return ModelFile.AddBntrcosCards(
                    FileUtils.GetValidatedPathUnderRoot(lc.WorkingDirectory, fileName),
                    lc.WindMergeData.InterfaceNodeInternalNodeNumber,
                    lc.ConvertFormat,
                    idsOfUpdatedBnbcd);
            }
            catch (Exception exception)
            {
                // False tells the caller the cards were not added, as AddBntrcosCards does.
                Log.Error("Exception in:AddBntrcosForSuperelement => ", exception);
                return false;
            }
        }

        /// <summary>
        /// Parses "x,y,z" with invariant culture, so "1.5,0,-20" gives (1.5, 0, -20). An empty
        /// string, a count other than three parts (e.g. "1,5,0,-20") or a parse failure gives (0,
        /// 0, 0).
        /// </summary>
        private static Tuple<double, double, double> GetCoordinatesFromString(string windForceNodeCoordinates)
        {
            var defaultValue = new Tuple<double, double, double>(0, 0, 0);
            if (string.IsNullOrEmpty(windForceNodeCoordinates))
            {
                return defaultValue;
            }

            string[] coordinates = windForceNodeCoordinates.Split(',');
            if (coordinates.Length != 3)
            {
                return defaultValue;
            }

            try
            {
                return new Tuple<double, double, double>(
                    Convert.ToDouble(coordinates[0], System.Globalization.CultureInfo.InvariantCulture),
                    Convert.ToDouble(coordinates[1], System.Globalization.CultureInfo.InvariantCulture),
                    Convert.ToDouble(coordinates[2], System.Globalization.CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Finds the interface point from the project settings and the other superelement points
        /// from the model file. False when no BNBCD card lies at the interface point, when GCOORD
        /// cards are needed but missing, or on any exception; true with an empty list when the
        /// interface card is the only one.
        /// </summary>
        public static bool GetSuperElementData(SesamWindLoadcase lc, string modelFile, out Tuple<double, double, double> interfacePoint, out List<Tuple<double, double, double>> otherSuperelementPoints)
        {
            interfacePoint = null;
            otherSuperelementPoints = null;
            try
            {
                // A missing or bad setting still yields (0, 0, 0), so the search below then looks
                // for a BNBCD card at the origin.
                interfacePoint = GetCoordinatesFromString(lc.Model.ProjectSettings.WindForceNodeCoordinates);
                var cards = Cards.ReadCardsFromFile(modelFile);
                var bnbcdCards = Cards.GetBnbcdCards(cards, 4);
                var interfaceBnbcdCard = Cards.GetBnbcdForPoint(cards, bnbcdCards, interfacePoint.Item1, interfacePoint.Item2, interfacePoint.Item3);
                if (interfaceBnbcdCard == null)
                {
                    return false;
                }
                otherSuperelementPoints = new List<Tuple<double, double, double>>();
                // A single BNBCD card must be the interface card found above, so there are no
                // other points and GCOORD is not read.
                if (bnbcdCards.Count == 1)
                {
                    return true;
                }
                var gCoordCards = Cards.GetCardsWithName(cards, "GCOORD");

                if (gCoordCards == null || !gCoordCards.Any())
                {
                    return false;
                }

                foreach (var bnbcdCard in bnbcdCards)
                {
                    // Cards are matched on their first entry; the interface card is left out
                    // because it is already counted through interfacePoint.
                    if (Cards.SifCardEntriesAreEqual(bnbcdCard[0], interfaceBnbcdCard[0]))
                    {
                        continue;
                    }
                    // SingleOrDefault throws when two GCOORD cards share the first entry, which
                    // ends in the catch and a false result; a BNBCD card with no GCOORD match is
                    // skipped without error.
                    var otherSuperelementPointCard = gCoordCards.SingleOrDefault(g => Cards.SifCardEntriesAreEqual(g[0], bnbcdCard[0]));
                    if (otherSuperelementPointCard != null)
                    {
                        // Entries 1 to 3 of the GCOORD card are taken as the x, y and z
                        // coordinates of the point.
                        var point = new Tuple<double, double, double>(otherSuperelementPointCard[1], otherSuperelementPointCard[2], otherSuperelementPointCard[3]);
                        otherSuperelementPoints.Add(point);
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                Log.Debug("Exception in: GetSuperElementData => ", exception);
                return false;
            }
        }

        /// <summary>
        /// Copies a file to destinationFileWithPath and leaves the copy writable. Returns false on
        /// an empty destination or any exception, which is logged; true after a successful copy.
        /// </summary>
        public static bool CopyAndSetNormalAttributes(string originFileWithPath, string destinationDirectory, string destinationFileWithPath)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(destinationFileWithPath))
                {
                    return false;
                }

                FileUtils.EnsureDirectoryExists(destinationDirectory);
                // The destination is rewritten relative to destinationDirectory and checked again,
                // so the file written is the one that lies under that directory.
                var relativePath = Path.GetRelativePath(destinationDirectory, destinationFileWithPath);
                destinationFileWithPath = FileUtils.GetValidatedPathUnderRoot(destinationDirectory, relativePath);
                if (File.Exists(destinationFileWithPath))
                {
                    // The read-only flag is cleared before deleting, since deleting a read-only
                    // file fails.
                    ExecutionFileHelper.SetFileAttributeToNormal(destinationFileWithPath);
                    File.Delete(destinationFileWithPath);
                }
                File.Copy(originFileWithPath, destinationFileWithPath, true);
                // The copy can carry the source's read-only flag, so it is cleared again on the
                // new file.
                ExecutionFileHelper.SetFileAttributeToNormal(destinationFileWithPath);

                return true;
            }
            catch (Exception exception)
            {
                Log.Error("Exception in:CopyAndSetNormalAttributes => ", exception);
                return false;
            }
        }

        /// <summary>
        /// Clears a read-only file by setting its attributes to Normal alone, which also drops any
        /// other flags it had; files that are not read-only, or missing, are left as they are, and
        /// errors are only logged.
        /// </summary>
        public static void SetFileAttributeToNormal(string file)
        {
            try
            {
                if (!File.Exists(file))
                {
                    return;
                }

                var attributes = File.GetAttributes(file);
                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                }
            }
            catch (Exception exception)
            {
                Log.Error("Exception in:SetFileAttributeToNormal => ", exception);
            }
        }

        /// <summary>
        /// Sets the attributes to ReadOnly alone, replacing all other flags; a missing file is
        /// ignored and errors are only logged.
        /// </summary>
        public static void SetFileAttributeToReadOnly(string file)
        {
            try
            {
                if (!File.Exists(file))
                {
                    return;
                }

                File.SetAttributes(file, FileAttributes.ReadOnly);
            }
            catch (Exception exception)
            {
                Log.Error("Exception in:SetFileAttributeToReadOnly => ", exception);
            }
        }

        /// <summary>
        /// Extension that turns a task context into a valid load case. Every failure, whether a
        /// null context, a context of another type (a failed cast), or a failed Validate, is logged
        /// and rethrown as an ArgumentException, so callers see only that type.
        /// </summary>
        public static SesamWindLoadcase GetLc(this object context)
        {
            try
            {
                var lc = (SesamWindLoadcase)context;
                if (lc == null)
                {
                    var message = $"Task requires a SesamWindLoadcase instance in order to run";
                    Log.Error(message);
                    throw new ArgumentException(message);
                }
                if (!lc.Validate())
                {
                    var message = $"Invalid wind load case";
                    Log.Error(message);
                    throw new ArgumentException(message);
                }
                return lc;
            }
            catch (Exception exception)
            {
                var errorInfo = Log.Debug(exception);
                Log.Error("GetLc " + errorInfo);
                throw new ArgumentException(errorInfo);
            }
        }

        /// <summary>
        /// With multiple loads files, and unless the legacy prefix is forced, the shared
        /// description of FilePrefix.X_ is used; otherwise the structure file prefix followed by
        /// "withWave_".
        /// </summary>
        public static string GetWaveLoadsPrefix(SesamWindLoadcase lc, bool forceLegacyPrefix = false)
        {
            return lc.UseMultipleLoadsFiles && !forceLegacyPrefix
                ? MELVENIX.Sesam.Wind.Helpers.Extensions.EnumExtensions.GetDescription(FilePrefix.X_)
                : $"{FileNames.GetStructureFilePrefix(lc.StructureFileName)}withWave_";
        }

        /// <summary>
        /// Result file name built from the load case's root prefix, "withWave_new_", the R_ symbol,
        /// its FEM file number and the SIN extension.
        /// </summary>
        public static string GetSinResultFileWithNewSuffix(SesamWindLoadcase loadCase)
        {
            return GetSinResultFileWithNewSuffix(loadCase.RootPrefix, loadCase.WindMergeData.FemFileNumber, "withWave_new_");
        }

        /// <summary>
        /// Same as above with the older "withWave_" suffix.
        /// </summary>
        public static string GetSinResultFile(SesamWindLoadcase loadCase)
        {
            return GetSinResultFileWithNewSuffix(loadCase.RootPrefix, loadCase.WindMergeData.FemFileNumber, "withWave_");
        }

        /// <summary>
        /// Looks first for the SIN file named with the new Sestra results prefix and the
        /// superelement number in the initial working directory; if that file is absent it falls
        /// back to FindRSinFileName with the root prefix and FEM file number. Returns a bare file
        /// name or an empty string.
        /// </summary>
        public static string GetRSinFileName(SesamWindLoadcase loadCase)
        {
            var sestraInputPrefixesModel = TasksHelper.GetNewSestraInputPrefixes(loadCase);
            var sestraWorkingDirectory = loadCase.InitialWorkingDirectory;
            var newSestraResultsSinFilePath = Path.Combine(sestraWorkingDirectory, $"{sestraInputPrefixesModel.ResultsPrefix}{FileSymbol.R_}{FileNames.GetSuperelementNumberFromStructureFileName(loadCase?.Model?.ProjectSettings?.StructureFile)}.SIN");
            if (File.Exists(newSestraResultsSinFilePath))
            {
                return Path.GetFileName(newSestraResultsSinFilePath);
            }
            return FindRSinFileName(loadCase.RootPrefix, loadCase.WindMergeData.FemFileNumber, loadCase.InitialWorkingDirectory);
        }

        /// <summary>
        /// Derives prefix and superelement number from the structure file name; any exception in
        /// that parsing or the search gives an empty string.
        /// </summary>
        public static string GetRSinFileName(string structureFile, string workingDirectory)
        {
            try
            {
                var prefix = FileNames.GetStructureFilePrefix(structureFile);
                var superElementNumber = FileNames.GetSuperelementNumberFromStructureFileName(structureFile);
                return FindRSinFileName(prefix, superElementNumber, workingDirectory);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Tries three names in the working directory and returns the first that exists, as a bare
        /// name. With prefix "Jacket" and number 1 it tries "JacketR1.SIN" first, then the
        /// "withWave_new_" and "withWave_" names; none existing gives an empty string.
        /// </summary>
        public static string FindRSinFileName(string prefix, int femFileNumber, string workingDirectory)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"FindRSinFileName; Start Setting {nameof(FindRSinFileName)} prefix: {prefix}, FEM#: {femFileNumber}, directory: {workingDirectory}");
            }
            var rSinResultFileName = $"{prefix}R{femFileNumber}.SIN";
            if (File.Exists(Path.Combine(workingDirectory, rSinResultFileName)))
            {
                return rSinResultFileName;
            }
            rSinResultFileName = GetSinResultFileWithNewSuffix(prefix, femFileNumber, "withWave_new_");
            if (File.Exists(Path.Combine(workingDirectory, rSinResultFileName)))
            {
                return rSinResultFileName;
            }
            rSinResultFileName = GetSinResultFileWithNewSuffix(prefix, femFileNumber, "withWave_");
            if (File.Exists(Path.Combine(workingDirectory, rSinResultFileName)))
            {
                return rSinResultFileName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Chooses the S3_ symbol for permanent load and S_ otherwise; the search itself is in
        /// FindWajacOutputFile.
        /// </summary>
        public static string FindWajacOutputSFile(string structureFileName, string workingDirectory, bool isPermanentLoad = false)
        {
            return FindWajacOutputFile(isPermanentLoad ? FileSymbol.S3_ : FileSymbol.S_, structureFileName, workingDirectory, isPermanentLoad);
        }

        /// <summary>
        /// Chooses L3_ for permanent load and L_ otherwise, as the S-file variant does.
        /// </summary>
        public static string FindWajacOutputLFile(string structureFileName, string workingDirectory, bool isPermanentLoad = false)
        {
            return FindWajacOutputFile(isPermanentLoad ? FileSymbol.L3_ : FileSymbol.L_, structureFileName, workingDirectory, isPermanentLoad);
        }

        /// <summary>
        /// Looks first for the file named with the X_ prefix, the symbol and the superelement
        /// number, then for the older name built from the structure file name. Either name is
        /// returned without a directory, and an empty string when neither exists.
        /// </summary>
        private static string FindWajacOutputFile(FileSymbol sOrL, string structureFileName, string workingDirectory, bool isPermanentLoad)
        {
            var (_, superElement) = FileNames.GetStructureFilePrefixAndNumber(structureFileName);
            var sFileName = FileNames.GetSesamFileName(FilePrefix.X_, sOrL, superElement);
            if (File.Exists(Path.Combine(workingDirectory, sFileName)))
            {
                return sFileName;
            }

            var sLFilePath = string.Empty;
            if (sOrL == FileSymbol.L_ || sOrL == FileSymbol.L3_)
            {
                sLFilePath = FileNames.GetWajacOutputL(structureFileName, superElement, isPermanentLoad);
            }
            else if (sOrL == FileSymbol.S_ || sOrL == FileSymbol.S3_)
            {
                sLFilePath = FileNames.GetWajacOutputS(structureFileName, superElement, isPermanentLoad);
            }
            if (!File.Exists(Path.Combine(workingDirectory, sLFilePath)))
            {
                return string.Empty;
            }

            //Sestra step 2 does not accept an absolute path. Only name, but the file is in sestra directory
            return sLFilePath;
        }

        /// <summary>
        /// Builds the framework result name with the F_ symbol and "withWave_new_", not the R_
        /// result name.
        /// </summary>
        public static string GetSinFileName(string prefix, int femFileNumber)
        {
            return GetSinFrameworkResultFileWithNewSuffix(prefix, femFileNumber, "withWave_new_");
        }

        /// <summary>
        /// Uses run 0 and factors 1, 1, 1 for the post-processing subfolder fallback and returns
        /// only the file name, or an empty string.
        /// </summary>
        public static string GetFrameworkOutPutFileSin(string workingDirectory)
        {
            var outputFile = GetFrameworkOutPutFileSinWithCompletePath(workingDirectory, 0, 1, 1, 1);
            if (!string.IsNullOrEmpty(outputFile))
            {
                return Path.GetFileName(outputFile);
            }
            return string.Empty;
        }

        /// <summary>
        /// Finds the first "*_F*.SIN" file directly in folder, as a full path, or an empty string.
        /// </summary>
        public static string GetFrameworkOutPutFileSinWithCompletePath(string folder)
        {
            return GetFileWithCompletePath(FilePatternAsterisk + "_F" + FilePatternAsterisk + ".SIN", folder);
        }

        /// <summary>
        /// Looks for "*_F*.SIN" in the working directory and then in its post-processing subfolder
        /// for the given run and factors.
        /// </summary>
        public static string GetFrameworkOutPutFileSinWithCompletePath(string workingDirectory, int runNumber, double fEnv, double fGrav, double fBuo, bool codeCheckWithSesamCore = false)
        {
            return GetFileWithCompletePath(FilePatternAsterisk + "_F" + FilePatternAsterisk + ".SIN", workingDirectory, runNumber, fEnv, fGrav, fBuo, codeCheckWithSesamCore);
        }

        /// <summary>
        /// Finds the first "*PCHK1*.LIS" file directly in the working directory, with no subfolder
        /// fallback.
        /// </summary>
        public static string GetFrameworkOutPutFileLisWithCompletePath(string workingDirectory)
        {
            return GetFileWithCompletePath(FilePatternAsterisk + "PCHK1" + FilePatternAsterisk + ".LIS", workingDirectory);
        }

        /// <summary>
        /// A file directly in workingDirectory wins; otherwise the first subdirectory whose path
        /// ends with the post-processing folder name is searched. No such subdirectory passes null
        /// on, which gives an empty string.
        /// </summary>
        private static string GetFileWithCompletePath(string searchPattern, string workingDirectory, int runNumber, double fEnv, double fGrav, double fBuo, bool codeCheckWithSesamCore = false)
        {
            var filePath = GetFileWithThisPatternWithCompletePath(workingDirectory, searchPattern);
            if (!string.IsNullOrEmpty(filePath))
            {
                return filePath;
            }
            if (workingDirectory == null)
            {
                return string.Empty;
            }
            if (!Directory.Exists(workingDirectory))
            {
                return string.Empty;
            }

            filePath = GetFileWithThisPatternWithCompletePath(Directory.GetDirectories(workingDirectory).FirstOrDefault(x => x.EndsWith(FindFolder.GetPostProcessingSubFolderName(runNumber, fEnv, fGrav, fBuo, codeCheckWithSesamCore)))?.ToString(), searchPattern);
            if (!string.IsNullOrEmpty(filePath))
            {
                return filePath;
            }

            return string.Empty;
        }

        /// <summary>
        /// Searches one folder only; an empty or null result becomes an empty string.
        /// </summary>
        private static string GetFileWithCompletePath(string searchPattern, string folder)
        {
            var prostGroupFrameworkFilePath = GetFileWithThisPatternWithCompletePath(folder, searchPattern);
            if (string.IsNullOrEmpty(prostGroupFrameworkFilePath))
            {
                return string.Empty;
            }
            return prostGroupFrameworkFilePath;
        }

        public static string GetSuperelementOutPutFileDat(string workingDirectory)
        {
            return GetFileWithThisPattern(workingDirectory, FilePatternAsterisk + ".dat");
        }

        public static string GetSuperelementOutPutFileSes(string workingDirectory)
        {
            return GetFileWithThisPattern(workingDirectory, FilePatternAsterisk + ".ses");
        }

        /// <summary>
        /// Reduces the full path to its name; an empty result stays empty.
        /// </summary>
        private static string GetFileWithThisPattern(string workingDirectory, string searchPattern)
        {
            try
            {
                return Path.GetFileName(GetFileWithThisPatternWithCompletePath(workingDirectory, searchPattern));
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the full path of the first file matching searchPattern directly in
        /// workingDirectory, or an empty string for a missing folder, no match or any exception.
        /// With several matches, which one is first depends on the order the file system returns,
        /// not on this code.
        /// </summary>
        public static string GetFileWithThisPatternWithCompletePath(string workingDirectory, string searchPattern)
        {
            try
            {
                if (string.IsNullOrEmpty(workingDirectory))
                {
                    return string.Empty;
                }
                if (!Directory.Exists(workingDirectory))
                {
                    return string.Empty;
                }
                string[] all = Directory.GetFiles(workingDirectory, searchPattern);
                if (all.Length == 0)
                {
                    return string.Empty;
                }
                return all.FirstOrDefault();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Tries the "withWave_new_" framework SIF name, then the "withWave_" name, in the working
        /// directory; returns the bare name found first, or an empty string.
        /// </summary>
        public static string GetFrameworkOutPutFileSif(string prefix, int femFileNumber, string workingDirectory)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("GetFrameworkOutPutFileSif; Start Setting GetFrameworkOutPutFileSin:");
            }
            var frameworkResultsSifFile = GetSifFrameworkResultFileWithNewSuffix(prefix, femFileNumber, "withWave_new_");
            if (Log.IsDebugEnabled)
            {
                Log.Debug("GetFrameworkOutPutFileSif; Try finding: " + frameworkResultsSifFile + ":");
            }
            if (File.Exists(Path.Combine(workingDirectory, frameworkResultsSifFile)))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug("GetFrameworkOutPutFileSif; Returning: " + frameworkResultsSifFile);
                }
                return frameworkResultsSifFile;
            }
            frameworkResultsSifFile = GetSifFrameworkResultFileWithNewSuffix(prefix, femFileNumber, "withWave_");
            if (Log.IsDebugEnabled)
            {
                Log.Debug("GetFrameworkOutPutFileSif; Try finding: " + frameworkResultsSifFile + ":");
            }
            if (File.Exists(Path.Combine(workingDirectory, frameworkResultsSifFile)))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug("GetFrameworkOutPutFileSif; Returning: " + frameworkResultsSifFile);
                }
                return frameworkResultsSifFile;
            }
            if (Log.IsDebugEnabled)
            {
                Log.Debug("GetFrameworkOutPutFileSif; Returning: " + string.Empty);
            }
            return string.Empty;
        }

        /// <summary>
        /// All three name builders join prefix and suffix into one prefix; they differ only in the
        /// symbol (R_ or F_) and the extension (SIN or SIF).
        /// </summary>
        private static string GetSinResultFileWithNewSuffix(string prefix, int femFileNumber, string newSuffix)
        {
            return FileNames.GetSesamFileName(prefix + newSuffix, FileSymbol.R_, femFileNumber, FileExtension.Sin);
        }

        private static string GetSinFrameworkResultFileWithNewSuffix(string prefix, int femFileNumber, string newSuffix)
        {
            return FileNames.GetSesamFileName(prefix + newSuffix, FileSymbol.F_, femFileNumber, FileExtension.Sin);
        }

        private static string GetSifFrameworkResultFileWithNewSuffix(string prefix, int femFileNumber, string newSuffix)
        {
            return FileNames.GetSesamFileName(prefix + newSuffix, FileSymbol.F_, femFileNumber, FileExtension.Sif);
        }

        /// <summary>
        /// For display lists: when nothing matches, the list holds one placeholder line, such as
        /// "&lt;Folder contains no *.LIS files&gt;" for "*.LIS", instead of being empty.
        /// </summary>
        public static List<string> GetListOfFilesWithCertainFileTypeOrCommentIfNoSuchFileExists(string path, string fileTypePattern)
        {
            List<string> fileList = GetListOfFilesWithCertainFileType(path, fileTypePattern);
            if (!fileList.Any())
            {
                fileList.Add(WriteThatNoSuchFilesExistsInTheGivenFolder(fileTypePattern));
            }
            return fileList;
        }

        /// <summary>
        /// Names of files directly in path matching fileTypePattern; an empty path, missing folder
        /// or empty pattern gives an empty list.
        /// </summary>
        public static List<string> GetListOfFilesWithCertainFileType(string path, string fileTypePattern)
        {
            var fileList = new List<string>();

            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
            {
                var dirInfo = new DirectoryInfo(path);
                if (!string.IsNullOrEmpty(fileTypePattern))
                {
                    FileInfo[] files = dirInfo.GetFiles(fileTypePattern);
                    fileList.AddRange(files.Select(fileInDirectory => fileInDirectory.Name));
                }
            }
            return fileList;
        }

        private static string WriteThatNoSuchFilesExistsInTheGivenFolder(string fileTypePattern)
        {
            return "<Folder contains no " + fileTypePattern + " files>";
        }

        /// <summary>
        /// Reads a file given as a path or as a name relative to projectFolderPath. An absolute
        /// fileName passes through Path.Combine unchanged; a missing file or a read error gives an
        /// empty string, errors being logged.
        /// </summary>
        public static string GetFileContents(string fileName, string projectFolderPath)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }

            if (!File.Exists(fileName))
            {
                fileName = Path.Combine(projectFolderPath, fileName);
            }

            if (!File.Exists(fileName))
            {
                return string.Empty;
            }

            var fileText = string.Empty;

            try
            {
                fileText = FileUtils.ReadToEndWithRetry(fileName);
            }
            catch (Exception exception)
            {
                Log.Error("Exception in:GetFileContents => ", exception);
            }

            return fileText;
        }

        /// <summary>
        /// Deletes the first R SIN result found by FindRSinFileName, so older names remain when
        /// several exist; any failure is logged and rethrown as ArgumentException.
        /// </summary>
        public static void DeletePreviouslyGeneratedOutputIfExists(string workingDirectory, string femFileName, int femFileNumber)
        {
            try
            {
                FileUtils.DeleteFileIfExists(Path.Combine(workingDirectory, FindRSinFileName(FileNames.GetStructureFilePrefix(femFileName), femFileNumber, workingDirectory)));
            }
            catch (Exception e)
            {
                var errorInfo = Log.Debug(e);
                Log.Error(errorInfo);
                throw new ArgumentException(errorInfo);
            }
        }

        /// <summary>
        /// Appends a gravity load case and a turbine load case to a T1 file, numbered
        /// lastLoadCaseNumber + 1 and + 2, then closes it with IEND again. The TDLOAD method below
        /// names the same two numbers, so both must be given the same lastLoadCaseNumber.
        /// </summary>
        internal static string AddOneGravityLoadAndTurbineMassAndBendingMomentAtTheEndOfTheFile(double gravity, double turbineMass, double bendingMoment, double yawError, double windDirection, double interfaceNode, string tFile, double lastLoadCaseNumber)
        {
            StreamWriter streamWriter = null;
            try
            {
                // The closing IEND card is removed first so the new cards come before it;
                // AppendIendCardToEndOfFile puts it back at the end.
                FileModification.RemoveLastIendFromFemFile(tFile);

                // Use the helper method to create StreamWriter
                streamWriter = FileUtils.StreamWriterWithRetry(tFile, true);
                streamWriter.WriteLine(ModelFile.GetGravityFirstLine(lastLoadCaseNumber + 1));
                streamWriter.WriteLine(ModelFile.GetGravitySecondLine(gravity));
                // Weight is gravity times mass; 9.81 and 200000 give 1.962E+06.
                var turbineWeight = gravity * turbineMass;
                // The moment is split by the angle windDirection − yawError in degrees. With a
                // moment of 1000, wind at 90 and no yaw error, momentX = −1000 · sin 90° = −1000
                // and momentY = 1000 · cos 90° ≈ 0.
                var momentX = -bendingMoment * Math.Sin(Transformation.DegreesToRadians(windDirection - yawError));
                var momentY = bendingMoment * Math.Cos(Transformation.DegreesToRadians(windDirection - yawError));
                // Numbers are written through ToFitInSinFormat so every field has the same text
                // format in the card lines.
                var loadCase = ConvertDoubleToString.ToFitInSinFormat(lastLoadCaseNumber + 2);
                var one = ConvertDoubleToString.ToFitInSinFormat(1);
                var zero = ConvertDoubleToString.ToFitInSinFormat(0);
                streamWriter.WriteLine($"BNLOAD   {loadCase} {one} {zero} {zero}");

                var node = ConvertDoubleToString.ToFitInSinFormat(interfaceNode);
                streamWriter.WriteLine($"         {node}  6.00000000E+00 {zero} {zero}");

                var downwardForce = ConvertDoubleToString.ToFitInSinFormat(turbineWeight);
                var momentXText = ConvertDoubleToString.ToFitInSinFormat(momentX);
                var momentYText = ConvertDoubleToString.ToFitInSinFormat(momentY);
                streamWriter.WriteLine($"         {downwardForce} {momentXText} {momentYText} {zero}");
                // The writer is flushed and closed before IEND is appended, so the appended card
                // follows every line written here.
                streamWriter.Flush();
                streamWriter.Close();
                FileModification.AppendIendCardToEndOfFile(tFile);

                return tFile;
            }
            catch (Exception exception)
            {
                Log.Error("AddOneGravityLoadAndTurbineMassAndBendingMomentAtTheEndOfTheFile Exception: ", exception);
                throw;
            }
            finally
            {
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
            }
        }

        /// <summary>
        /// Appends the TDLOAD names "Gravity" and "TurbWght" for load cases lastLoadCaseNumber + 1
        /// and + 2, matching the cases written by the method above, and restores the closing IEND
        /// card.
        /// </summary>
        internal static string AddTdloadDescriptionForOneGravityLoadAndTurbineMassAndBendingMomentAtTheEndOfTheFile(string tFile, double lastLoadCaseNumber)
        {
            // Important: Whether the operations performed by this method succeeds or fails, we must call RemoveLastIendFromFemFile
            // because the method reading section T1 verifies for the presence of the IEND card and it will be missing.
            // It may also be misplaced, in which case section T1 could become shorter than it is supposed to be. Leave it alone!
            FileModification.RemoveLastIendFromFemFile(tFile);

            StreamWriter streamWriter = null;
            try
            {
                // Use the helper method to create StreamWriter
                streamWriter = FileUtils.StreamWriterWithRetry(tFile, true);

                // Each call returns two lines, written in order as the two lines of one TDLOAD
                // card.
                var gravity = ModelFile.GetLoadCaseNameTdload(lastLoadCaseNumber + 1, "Gravity");
                streamWriter.WriteLine(gravity.Item1);
                streamWriter.WriteLine(gravity.Item2);

                var turbineMass = ModelFile.GetLoadCaseNameTdload(lastLoadCaseNumber + 2, "TurbWght");
                streamWriter.WriteLine(turbineMass.Item1);
                streamWriter.WriteLine(turbineMass.Item2);

                streamWriter.Flush();
                streamWriter.Close();
                FileModification.AppendIendCardToEndOfFile(tFile);

                return tFile;
            }
            catch (Exception exception)
            {
                Log.Error("AddTdloadDescriptionForOneGravityLoadAndTurbineMassAndBendingMomentAtTheEndOfTheFile Exception: ", exception);
                throw;
            }
            finally
            {
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
            }
        }
    }
}
