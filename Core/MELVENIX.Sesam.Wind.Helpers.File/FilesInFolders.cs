/*
 * Provides small file-system helpers. They split a list of paths into existing and missing files,
 * move files that match a search pattern between folders, check a folder for a matching file, and
 * search upward through parent folders for a file name. Each helper works on its own and shares no
 * state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MELVENIX.Sesam.Wind.Helpers.File
{
    public static class FilesInFolders
    {
        /// <summary>
        /// Keeps the input order and duplicates in both lists. A null list gives two empty lists.
        /// </summary>
        public static (List<string> foundFiles, List<string> removedFiles) RemoveNonExistingFilesFromList(List<string> paths)
        {
            List<string> filesThatExist = new List<string>();
            List<string> removedFiles = new List<string>();
            if (paths == null) return (filesThatExist, removedFiles);
            foreach (var path in paths)
            {
                if (System.IO.File.Exists(path))
                    filesThatExist.Add(path);
                else
                    removedFiles.Add(path); 
            }
            return (filesThatExist, removedFiles);
        }
        /// <summary>
        /// extension is passed straight to Directory.GetFiles as a search pattern, so it needs
        /// wildcards, such as "*.LIS". Existing files at the destination are overwritten.
        /// </summary>
        public static void MoveAllFilesWithTheGivenExtensionFromWorkingDirectoryToTheProjectDirectory(string fromDirectory, string toDirectory, string extension)
        {
            if (fromDirectory == null) return;
            // Move all files from working directory to project directory
            foreach (var f in Directory.GetFiles(fromDirectory, extension))
            {
                var sourcePath = FileUtils.GetLongPathIfNeeded(f, false);
                var destPath = FileUtils.GetLongPathIfNeeded(Path.Combine(toDirectory, Path.GetFileName(sourcePath)), false);
                System.IO.File.Move(sourcePath, destPath, true);
            }
        }

        /// <summary>
        /// Returns an empty string on success, with file set to the first match. Otherwise it
        /// returns the "No ... file." message with file empty, including when the folder cannot be
        /// read.
        /// </summary>
        public static string CheckIfFileExists(string inputFolder, string filesEnding, string fileDescription, out string file)
        {
            string errorsDetected = "No " + fileDescription + " file." + System.Environment.NewLine;
            try
            {
                if (string.IsNullOrEmpty(filesEnding))
                {
                    file = string.Empty;
                    return errorsDetected;
                }
                var foundFiles = Directory.GetFiles(inputFolder, filesEnding);
                if (foundFiles.Length == 0)
                {
                    file = string.Empty;
                    return errorsDetected;
                }

                file = foundFiles.First();
                return string.Empty;
            }
            catch (System.Exception)
            {
                file = string.Empty;
                return errorsDetected;
            }
        }
        /// <summary>
        /// Checks startFolder itself, then its parents, for at most maxLevels folders in total.
        /// With maxLevels 2 it checks the start folder and its parent. A value of 0 or less checks
        /// nothing and returns null.
        /// </summary>
        public static string FindFileInFoldersAbove(string startFolder, string fileToFind, int maxLevels)
        {
            if (string.IsNullOrEmpty(startFolder))
                return null;
            if (string.IsNullOrEmpty(fileToFind))
                return null;

            var levelsLeft = maxLevels;
            DirectoryInfo dir = new(startFolder);
            while (dir != null && levelsLeft > 0)
            {
                var fileToCheck = Path.Combine(dir.FullName, fileToFind);
                if (System.IO.File.Exists(fileToCheck))
                    return fileToCheck;
                // Parent is null at the root, which ends the loop early.
                dir = dir.Parent;
                levelsLeft--;
            }
            return null;
        }
    }
}
