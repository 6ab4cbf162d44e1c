/*
 * Checks and repairs the seismic acceleration and displacement input file names on the selected
 * combinations, treating both kinds the same way. AreFileNamesOk fills the caller's
 * InputFileNameChecks for each kind that is switched on. The distinct names go to UserSpecified
 * and, if they all exist in the project folder, names without the expected extension go to
 * ToRename. CopyAndRenameFiles handles one kind per call: it copies those files on disk under the
 * new extension and then updates the names stored in the combinations.
 */
using SesamWindModel;

namespace MELVENIX.Sesam.Wind.InputCreator
{
    public static class QuakeInputFile
    {
        /// <summary>
        /// Returns true only when each checked kind passes the existence check and neither ToRename
        /// list holds an entry. A kind that is not checked counts as passing, but its ToRename list
        /// is still looked at.
        /// </summary>
        public static bool AreFileNamesOk(
            string projectFolderPath,
            List<SesamWindExtensionSetUpWaveWindCombination> combinations,
            bool checkAccelerationFiles,
            bool checkDisplacementFiles,
            InputFileNameChecks accFiles,
            InputFileNameChecks dispFiles)
        {
            var accOk = true;
            var dispOk = true;
            // An empty path or a null list skips all checks and reports success.
            if (string.IsNullOrEmpty(projectFolderPath) || combinations == null)
            {
                return true;
            }

            var selectedCombinations = combinations
                .Where(c => c.Selected)
                .ToList();

            if (checkAccelerationFiles)
            {
                accFiles.UserSpecified.AddRange(GetAllFileNames(selectedCombinations, true));
                accOk = InputFileNameUtil.AllFilesExistInFolderWithValidFileName(projectFolderPath, accFiles, true, false);

                if (accOk)
                {
                    // This is computed only after the files are found to exist, so a missing file
                    // leaves ToRename unchanged by this call.
                    var accToRename = GetFileNamesToRename(selectedCombinations, ".quakeAcc", ".zip", true);
                    accFiles.ToRename.AddRange(accToRename);
                }
            }

            if (checkDisplacementFiles)
            {
                dispFiles.UserSpecified.AddRange(GetAllFileNames(selectedCombinations, false));
                dispOk = InputFileNameUtil.AllFilesExistInFolderWithValidFileName(projectFolderPath, dispFiles, true, false);

                if (dispOk)
                {
                    var dispToRename = GetFileNamesToRename(selectedCombinations, ".quakeDisp", ".zip", false);
                    dispFiles.ToRename.AddRange(dispToRename);
                }
            }

            return !accFiles.ToRename.Any() && !dispFiles.ToRename.Any() && accOk && dispOk;
        }

        /// <summary>
        /// accelerationFiles selects which kind is handled, so call once per kind to handle both.
        /// </summary>
        public static void CopyAndRenameFiles(
            string projectFolderPath,
            List<SesamWindExtensionSetUpWaveWindCombination> combinations,
            bool accelerationFiles)
        {
            if (string.IsNullOrEmpty(projectFolderPath) || combinations == null)
            {
                return;
            }

            var selectedCombinations = combinations
                .Where(c => c.Selected)
                .ToList();

            var newFileExtension = accelerationFiles ? ".quakeAcc" : ".quakeDisp";
            var zipExtension = accelerationFiles ? ".zip" : ".zip";

            // The names are taken before anything is renamed, so the same list drives both the
            // disk copy and the combination update.
            var filesToRename = GetFileNamesToRename(selectedCombinations, newFileExtension, zipExtension, accelerationFiles);

            if (filesToRename.Any())
            {
                // Files are copied on disk before the combinations change, so if this throws, the
                // stored names stay as they were.
                InputFileNameUtil.CopyAndRenameFilesOnDisk(projectFolderPath, filesToRename, newFileExtension);

                // Every listed name gets the new extension, so "quake1.txt" becomes
                // "quake1.quakeAcc".
                RenameFilesInLoadCases(selectedCombinations, filesToRename, newFileExtension, accelerationFiles);
            }
        }

        /// <summary>
        /// Matching against filesToRename is exact and case-sensitive. GetFileNameWithoutExtension
        /// also drops any folder part of the stored name.
        /// </summary>
        private static void RenameFilesInLoadCases(
            List<SesamWindExtensionSetUpWaveWindCombination> combinations,
            List<string> filesToRename,
            string newFileExtension,
            bool accelerationFiles)
        {
            if (accelerationFiles)
            {
                foreach (var combination in combinations)
                {
                    if (!string.IsNullOrEmpty(combination.SeismicAccelerationInputFile) &&
                        filesToRename.Contains(combination.SeismicAccelerationInputFile))
                    {
                        var filenameWithoutExtension = Path.GetFileNameWithoutExtension(combination.SeismicAccelerationInputFile);
                        combination.SeismicAccelerationInputFile = filenameWithoutExtension + newFileExtension;
                    }
                }
            }
            else
            {
                foreach (var combination in combinations)
                {
                    if (!string.IsNullOrEmpty(combination.SeismicDisplacementInputFile) &&
                        filesToRename.Contains(combination.SeismicDisplacementInputFile))
                    {
                        var filenameWithoutExtension = Path.GetFileNameWithoutExtension(combination.SeismicDisplacementInputFile);
                        combination.SeismicDisplacementInputFile = filenameWithoutExtension + newFileExtension;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the distinct non-empty names whose extension is neither fileExtension nor
        /// fileExtensionZip. The comparison is ordinal and case-sensitive, so "a.QUAKEACC" and
        /// "a.ZIP" are returned for renaming while "a.quakeAcc" is not.
        /// </summary>
        private static List<string> GetFileNamesToRename(
            List<SesamWindExtensionSetUpWaveWindCombination> combinations,
            string fileExtension,
            string fileExtensionZip,
            bool accelerationFiles)
        {
            if (accelerationFiles)
            {
                var filesToSave = combinations
                    .Where(w => !string.IsNullOrEmpty(w.SeismicAccelerationInputFile) &&
                                   !string.Equals(Path.GetExtension(w.SeismicAccelerationInputFile), fileExtension) &&
                                   !string.Equals(Path.GetExtension(w.SeismicAccelerationInputFile), fileExtensionZip))
                    .Select(f => f.SeismicAccelerationInputFile);

                return filesToSave.Distinct().ToList();
            }

            var filesToSaveDisp = combinations
                .Where(w => !string.IsNullOrEmpty(w.SeismicDisplacementInputFile) &&
                               !string.Equals(Path.GetExtension(w.SeismicDisplacementInputFile), fileExtension) &&
                               !string.Equals(Path.GetExtension(w.SeismicDisplacementInputFile), fileExtensionZip))
                .Select(f => f.SeismicDisplacementInputFile);

            return filesToSaveDisp.Distinct().ToList();
        }

        /// <summary>
        /// Unlike the rename list, null and whitespace names are removed after Distinct, so a
        /// combination with no file set adds nothing to UserSpecified.
        /// </summary>
        internal static List<string> GetAllFileNames(List<SesamWindExtensionSetUpWaveWindCombination> selectedCombinations, bool accelerationFiles)
        {
            var wf = accelerationFiles ? selectedCombinations.Select(f => f.SeismicAccelerationInputFile)
                                       : selectedCombinations.Select(f => f.SeismicDisplacementInputFile);
            var settings = wf.Distinct().ToList();
            settings.RemoveAll(string.IsNullOrWhiteSpace);
            return settings;
        }
    }
}
