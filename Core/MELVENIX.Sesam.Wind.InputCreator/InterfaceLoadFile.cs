/*
 * Checks and repairs the interface input file names stored on the selected wave and wind
 * combinations of a project. AreFileNamesOk collects the distinct names and has InputFileNameUtil
 * check that they exist in the project folder. It then adds the names whose extension needs
 * changing to the caller's InputFileNameChecks. CopyAndRenameFiles sorts those names by whether
 * they open as zip archives, copies them on disk under the new extension and writes the new names
 * back into the combinations. Both methods work on WindInputFile or, when displacement controlled,
 * on InterfaceDisplacementFile.
 */
using SesamWindModel;
using System.IO;
using System.IO.Compression;

namespace MELVENIX.Sesam.Wind.InputCreator
{
    /// <summary>
    /// This class places methods where the program are heavily tied to the structure of SESAM Wind
    /// interface files.
    /// </summary>
    public static class InterfaceLoadFile
    {
        /// <summary>
        /// Fills interfaceFiles.UserSpecified and, when every file exists, interfaceFiles.ToRename,
        /// so the caller can read both lists afterwards. Returns true only when all files exist and
        /// ToRename is empty. ToRename is checked as a whole, so entries the caller added earlier
        /// also make it false.
        /// </summary>
        public static bool AreFileNamesOk(
            string projectFolderPath,
            List<SesamWindExtensionSetUpWaveWindCombination> combinations,
            bool isDisplacementControlled,
            InputFileNameChecks interfaceFiles)
        {
            // A null list counts as nothing to check, and the lists in interfaceFiles are left
            // untouched.
            if (combinations == null)
            {
                return true;
            }

            // Only combinations marked Selected take part in the check.
            var selectedCombinations = combinations.Where(c => c.Selected).ToList();

            interfaceFiles.UserSpecified.AddRange(GetAllFileNames(selectedCombinations, isDisplacementControlled));

            var allExist = InputFileNameUtil.AllFilesExistInFolderWithValidFileName(projectFolderPath, interfaceFiles, true, true);

            // Rename candidates are gathered only when the existence check passes, so a missing
            // file means this call adds nothing to ToRename.
            if (allExist)
            {
                interfaceFiles.ToRename.AddRange(GetFileNamesToRename(selectedCombinations, isDisplacementControlled));
            }

            return !interfaceFiles.ToRename.Any() && allExist;
        }

        /// <summary>
        /// Returns the distinct non-empty names whose extension is not one of the accepted ones,
        /// compared ignoring case. For example, in wind mode "load1.txt" is returned, while
        /// "load1.WIND" and "load1.zip" are not.
        /// </summary>
        private static List<string> GetFileNamesToRename(
            List<SesamWindExtensionSetUpWaveWindCombination> selectedCombinations,
            bool isDisplacementControlled)
        {
            if (!isDisplacementControlled)
            {
                var filesToSave = selectedCombinations
                    .Where(w => !string.IsNullOrEmpty(w.WindInputFile) &&
                                !string.Equals(Path.GetExtension(w.WindInputFile), ".interface", StringComparison.InvariantCultureIgnoreCase) &&
                                !string.Equals(Path.GetExtension(w.WindInputFile), ".wind", StringComparison.InvariantCultureIgnoreCase) &&
                                !string.Equals(Path.GetExtension(w.WindInputFile), ".zip", StringComparison.InvariantCultureIgnoreCase))
                    .Select(f => f.WindInputFile);
                return filesToSave.Distinct().ToList();
            }
            else
            {
                // In displacement mode only .interfaceDisp and .zip are accepted, so .interface or
                // .wind names are returned for renaming.
                var filesToSave = selectedCombinations
                    .Where(w => !string.IsNullOrEmpty(w.InterfaceDisplacementFile) &&
                                !string.Equals(Path.GetExtension(w.InterfaceDisplacementFile), ".interfaceDisp", StringComparison.InvariantCultureIgnoreCase) &&
                                !string.Equals(Path.GetExtension(w.InterfaceDisplacementFile), ".zip", StringComparison.InvariantCultureIgnoreCase))
                    .Select(f => f.InterfaceDisplacementFile);
                return filesToSave.Distinct().ToList();
            }
        }

        /// <summary>
        /// Null or empty names are not removed here, so one such entry can reach UserSpecified
        /// after Distinct.
        /// </summary>
        private static IEnumerable<string> GetAllFileNames(
            IEnumerable<SesamWindExtensionSetUpWaveWindCombination> selectedCombinations,
            bool isDisplacementControlled)
        {
            var wf = isDisplacementControlled
                ? selectedCombinations.Select(f => f.InterfaceDisplacementFile)
                : selectedCombinations.Select(f => f.WindInputFile);
            return wf.Distinct().ToList();
        }

        /// <summary>
        /// Does nothing when the path is empty, when the list is null, or when no selected name
        /// needs renaming.
        /// </summary>
        public static void CopyAndRenameFiles(
            string projectFolderPath,
            List<SesamWindExtensionSetUpWaveWindCombination> combinations,
            bool isDisplacementControlled)
        {
            if (string.IsNullOrEmpty(projectFolderPath) || combinations == null)
            {
                return;
            }

            var selectedCombinations = combinations
                .Where(c => c.Selected)
                .ToList();

            var filesToRename = GetFileNamesToRename(selectedCombinations, isDisplacementControlled);

            if (filesToRename.Any())
            {
                // Splits by file content, not by extension: a name goes to zipFiles only if it
                // opens as a zip archive.
                CheckFiles(projectFolderPath, filesToRename, out List<string> zipFiles, out List<string> otherFiles);

                var zipExtension = isDisplacementControlled ? ".zip" : ".zip";

                // Archives are handed to the copy with the .zip extension, which matches the name
                // written into the combinations below.
                InputFileNameUtil.CopyAndRenameFilesOnDisk(projectFolderPath, zipFiles, zipExtension);

                var interfaceFileExtension = isDisplacementControlled ? ".interfaceDisp" : ".interface";

                // The combinations are updated using the original names in zipFiles and otherFiles,
                // which still match the stored names at this point.
                RenameFilesInLoadCases(selectedCombinations, isDisplacementControlled, zipFiles, zipExtension);
                // Non-archive names get .interface or .interfaceDisp, so "case2.txt" becomes
                // "case2.interface" in the combination.
                RenameFilesInLoadCases(selectedCombinations, isDisplacementControlled, otherFiles, interfaceFileExtension);

                InputFileNameUtil.CopyAndRenameFilesOnDisk(projectFolderPath, otherFiles, interfaceFileExtension);
            }
        }

        /// <summary>
        /// Rewrites the active file name of each combination whose current name is in
        /// filesToRename. The match is exact and case-sensitive, so this must run while the stored
        /// names are still the ones the lists were built from.
        /// </summary>
        private static void RenameFilesInLoadCases(
            List<SesamWindExtensionSetUpWaveWindCombination> combinations,
            bool isDisplacementControlled,
            List<string> filesToRename,
            string newFileExtension,
            string? zipExtension = null)
        {
            foreach (var combination in combinations)
            {
                var fileName = !isDisplacementControlled ? combination.WindInputFile : combination.InterfaceDisplacementFile;
                if (!string.IsNullOrEmpty(fileName) && filesToRename.Contains(fileName))
                {
                    // GetFileNameWithoutExtension also drops any folder part, so "sub\a.txt"
                    // becomes "a" before the new extension is added.
                    var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
                    var extension = !string.IsNullOrEmpty(zipExtension) && Path.GetExtension(fileNameWithoutExtension).ToLower().Contains("zip")
                        ? zipExtension
                        : newFileExtension;
                    if (!isDisplacementControlled)
                    {
                        combination.WindInputFile = fileNameWithoutExtension + extension;
                    }
                    else
                    {
                        combination.InterfaceDisplacementFile = fileNameWithoutExtension + extension;
                    }
                }
            }
        }

        /// <summary>
        /// Every name lands in exactly one of the two output lists, in input order.
        /// </summary>
        private static void CheckFiles(string projectFolderPath, List<string> files, out List<string> zipFiles, out List<string> otherFiles)
        {
            zipFiles = new List<string>();
            otherFiles = new List<string>();
            foreach (var file in files)
            {
                if (IsZipFile(projectFolderPath, file))
                {
                    zipFiles.Add(file);
                }
                else
                {
                    otherFiles.Add(file);
                }
            }
        }

        /// <summary>
        /// Any exception counts as not a zip, whether it comes from path validation, a missing file
        /// or a file that is not a valid archive.
        /// </summary>
        private static bool IsZipFile(string projectFolderPath, string fileName)
        {
            try
            {
                // The archive is opened only to test it and is disposed straight away.
                using (var _ = ZipFile.OpenRead(Helpers.File.FileUtils.GetValidatedPathUnderRoot(projectFolderPath, fileName)))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
