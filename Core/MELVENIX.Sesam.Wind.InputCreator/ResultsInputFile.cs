/*
 * Checks the result input file names on the selected combinations. Their distinct names go into
 * the caller's InputFileNameChecks, InputFileNameUtil checks that they exist in the project
 * folder, and names that still need renaming are added to ToRename.
 */
using SesamWindModel;

namespace MELVENIX.Sesam.Wind.InputCreator
{
    public static class ResultsInputFile
    {
        /// <summary>
        /// Returns true only if all files exist and ToRename is empty. A null list returns true
        /// without touching the files.
        /// </summary>
        public static bool AreFileNamesOk(
            string projectFolderPath,
            List<SesamWindExtensionSetUpWaveWindCombination> combinations,
            InputFileNameChecks files)
        {
            if (combinations == null)
            {
                return true;
            }

            var selectedCombinations = combinations.Where(c => c.Selected).ToList();

            files.UserSpecified.AddRange(GetAllFileNames(selectedCombinations));

            var allExist = InputFileNameUtil.AllFilesExistInFolderWithValidFileName(projectFolderPath, files, false, true);
            if (allExist)
            {
                files.ToRename.AddRange(GetFileNamesToRename(selectedCombinations));
            }

            return allExist && !files.ToRename.Any();
        }

        private static IEnumerable<string> GetFileNamesToRename(IEnumerable<SesamWindExtensionSetUpWaveWindCombination> selectedCombinations)
        {
            // A file is kept as it is only when its extension is exactly ".SIN" (case-sensitive)
            // and GetFrameworkFilePrefix finds a prefix in its name. Every other direct result
            // file is listed for renaming.
            var filesToSave = selectedCombinations
               .Where(w => w.HasDirectResultInputFile() &&
                          (!string.Equals(Path.GetExtension(w.ResultInputFile!), ".SIN") ||
                            string.IsNullOrEmpty(Helpers.File.FileNames.GetFrameworkFilePrefix(w.ResultInputFile!))))
               .Select(f => f.ResultInputFile);
            return filesToSave.Distinct().ToList();
        }

        private static IEnumerable<string> GetAllFileNames(IEnumerable<SesamWindExtensionSetUpWaveWindCombination> selectedCombinations)
        {
            // Null names are skipped, but empty ones are kept.
            var wf = selectedCombinations.Where(f => f.ResultInputFile != null).Select(f => f.ResultInputFile);
            return wf.Distinct().ToList()!;
        }
    }
}
