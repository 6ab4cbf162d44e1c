/*
 * Builds numbered input file names, copies files in a project folder to a new extension, and
 * checks a list of user-given input file names against that folder. Each user entry is resolved
 * through FileUtils.GetValidatedPathUnderRoot before the disk is touched. The check method reports
 * problems by adding to the NonExisting, WithoutExtension and WithWhitespace lists of the
 * InputFileNameChecks it is passed. Each such addition also makes it return false. When source and
 * target extensions match, copying first moves the file to a temporary name so the copy never
 * reads and writes the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.InputCreator
{
    public static class InputFileNameUtil
    {
        private static readonly ISWiMLog Log =
            LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        
        /// <summary>
        /// Changes Input.jnl -> Input1.jnl, Input.sif-> Input1.sif
        /// </summary>
        public static string GenerateInputFileNameWithNumber(this string inputFileName, int fileNumber,
            bool prefixNumber = false)
        {
            // In prefix mode the number goes in front of the whole string, so ("Input.jnl", 2,
            // true) gives "2Input.jnl".
            if (prefixNumber)
            {
                // A zero or negative number returns the name unchanged, so number 0 can mean the
                // first, unnumbered file.
                if (fileNumber > 0)
                {
                    return $"{fileNumber}{inputFileName}";
                }
                else
                {
                    return inputFileName;
                }
            }
            else
            {
                // Only the file name part is kept here, so ("Input.sif", 3) gives "Input3.sif" and
                // any directory in the input is not part of the result.
                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(inputFileName);
                string extension = Path.GetExtension(inputFileName);
                if (fileNumber > 0)
                {
                    return $"{fileNameWithoutExtension}{fileNumber}{extension}";
                }
                else
                {
                    return inputFileName;
                }
            }
        }

        /// <summary>
        /// Copies and renames files on disk.
        /// </summary>
        public static void CopyAndRenameFilesOnDisk(string projectFolderPath, List<string> filesToRename, string newFileExtension)
        {
            if (filesToRename == null || !filesToRename.Any())
                return;

            // Missing source files are skipped without any report.
            foreach (string userSpecifiedFile in filesToRename)
            {
                // Path validation is not guarded here, so an exception from it ends the loop and
                // leaves files already handled copied.
                string originalPath = FileUtils.GetValidatedPathUnderRoot(projectFolderPath, userSpecifiedFile);
                if (!File.Exists(originalPath))
                    continue;

                // Construct new file path with both filename AND extension changed
                string fileNameWithoutExt = Path.GetFileNameWithoutExtension(userSpecifiedFile);
                string originalExtension = Path.GetExtension(userSpecifiedFile);
                // The new extension is appended as given and must include its dot, so
                // ("Input.sif", ".jnl") gives "Input.jnl". The result has no directory part, so
                // the copy is placed by name under projectFolderPath.
                string newFileName = fileNameWithoutExt + newFileExtension;
                string newPath = FileUtils.GetValidatedPathUnderRoot(projectFolderPath, newFileName);

                // If extensions are the same (e.g., .jnl -> .jnl), we need to use a temp file
                // to avoid overwriting the source before copying
                if (string.Equals(originalExtension.ToLower(), newFileExtension.ToLower(), StringComparison.Ordinal))
                {
                    string tempPath = GetTmpPath(originalPath);
                    // The move frees the original name before the copy writes to it. If the copy
                    // fails, the content stays under the temporary name.
                    File.Move(originalPath, tempPath);
                    File.Copy(tempPath, newPath, true);
                    File.Delete(tempPath);
                }
                else
                {
                    File.Copy(originalPath, newPath, true);
                }
            }
        }

        /// <summary>
        /// Appends ".tmp" up to six times until the name is free, and throws if all of them are
        /// taken.
        /// </summary>
        private static string GetTmpPath(string filePath)
        {
            string fileNameAsTmp = filePath + ".tmp";
            int i = 0;
            // The post-increment allows five more appends after the first ".tmp", so candidates
            // run from one to six suffixes.
            while (File.Exists(fileNameAsTmp) && i++ < 5)
            {
                fileNameAsTmp += ".tmp";
            }

            // The last candidate is tested again because the loop can end on the count while that
            // name still exists.
            if (File.Exists(fileNameAsTmp))
                throw new ApplicationException($"Could not copy the file {filePath}.");
            return fileNameAsTmp;
        }

        public static bool AllFilesExistInFolderWithValidFileName(string projectFolderPath, InputFileNameChecks files, bool whitespacesInFilenameAllowed = true, bool checkForEmptyFileName = true)
        {
            Log.Info($"Checking input files. ProjectFolderPath: '{projectFolderPath}', files.Count: '{files?.UserSpecified?.Count}', first file: '{files?.UserSpecified?.FirstOrDefault() ?? "null"}', last file: '{files?.UserSpecified?.LastOrDefault() ?? "null"}', whitespacesInFilenameAllowed: {whitespacesInFilenameAllowed}, checkForEmptyFileName: {checkForEmptyFileName}");
            bool result = true;
            // A null or empty list passes, since there is nothing to check.
            if (files?.UserSpecified == null || !files.UserSpecified.Any())
            {
                return true;
            }

            // Existence is tested against the normalised full paths listed in the folder,
            // compared without regard to letter case where the file system ignores it (Windows).
            List<string> filesInFolder = Directory.EnumerateFiles(projectFolderPath).Select(Path.GetFullPath).ToList();

            // Each entry is reported in at most one list, and the checks run in a fixed order:
            // null, blank, whitespace, path validation, extension, existence.
            foreach (string userSpecifiedFile in files.UserSpecified)
            {
                // A null entry is only logged and does not fail the check.
                if(userSpecifiedFile == null)
                {
                   Log.Error($"File null.           ProjectFolderPath: '{projectFolderPath}', file: 'null', whitespacesInFilenameAllowed: {whitespacesInFilenameAllowed}, checkForEmptyFileName: {checkForEmptyFileName}");
                }
                else if (string.IsNullOrWhiteSpace(userSpecifiedFile))
                {
                    if (checkForEmptyFileName)
                    {
                        // A fixed message is added instead of the blank entry, once for each blank
                        // entry, so it can appear more than once.
                        files.NonExisting.Add("One or more combinations with no file specified.");
                        result = false;
                    }

                    Log.Error($"Missing file.        ProjectFolderPath: '{projectFolderPath}', file: '{userSpecifiedFile}', whitespacesInFilenameAllowed: {whitespacesInFilenameAllowed}, checkForEmptyFileName: {checkForEmptyFileName}");
                }
                else
                {
                    // The whitespace test runs before path validation, and a name that fails it is
                    // not checked further.
                    if (!whitespacesInFilenameAllowed)
                    {
                        if (userSpecifiedFile.Any(Char.IsWhiteSpace))
                        {
                            files.WithWhitespace.Add(userSpecifiedFile);
                            result = false;
                            Log.Error($"Whitespaces in file. ProjectFolderPath: '{projectFolderPath}', file: '{userSpecifiedFile}', whitespacesInFilenameAllowed: 'true', checkForEmptyFileName: {checkForEmptyFileName}");
                            continue;
                        }
                    }

                    string validatedFilePath;
                    try
                    {
                        validatedFilePath = FileUtils.GetValidatedPathUnderRoot(projectFolderPath, userSpecifiedFile);
                    }
                    catch (ArgumentException)
                    {
                        // A path that fails validation is reported as not existing rather than in
                        // a list of its own.
                        files.NonExisting.Add(userSpecifiedFile);
                        result = false;
                        Log.Error($"Invalid file path.    ProjectFolderPath: '{projectFolderPath}', file: '{userSpecifiedFile}', whitespacesInFilenameAllowed: {whitespacesInFilenameAllowed}, checkForEmptyFileName: {checkForEmptyFileName}");
                        continue;
                    }

                    // Directory.EnumerateFiles lists only the top level of projectFolderPath, so
                    // an entry that resolves into a subfolder is never found here.
                    bool fileExists = filesInFolder.Contains(Path.GetFullPath(validatedFilePath), OperatingSystem.IsWindows() ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);

                    // Having no extension takes precedence over not existing, so a file without an
                    // extension is reported only in WithoutExtension.
                    if (string.IsNullOrEmpty(Path.GetExtension(userSpecifiedFile)))
                    {
                        files.WithoutExtension.Add(userSpecifiedFile);
                        result = false;
                        Log.Error($"Wrong extension.     ProjectFolderPath: '{projectFolderPath}', file: '{userSpecifiedFile}', whitespacesInFilenameAllowed: 'true', checkForEmptyFileName: {checkForEmptyFileName}");
                    }
                    else if (!fileExists)
                    {
                        files.NonExisting.Add(userSpecifiedFile);
                        result = false;
                        Log.Error($"File does not exist. ProjectFolderPath: '{projectFolderPath}', file: '{userSpecifiedFile}', whitespacesInFilenameAllowed: 'true', checkForEmptyFileName: {checkForEmptyFileName}");
                    }
                }
            }

            // True when every non-null entry passed, or when only null entries and blank entries
            // with checkForEmptyFileName off were seen.
            return result;
        }
    }
}
