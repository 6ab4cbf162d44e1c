/*
 * Gathers files from the top level of a folder by extension, drops zip archives that are
 * superseded by a sibling with a related name, and returns a map from upper-cased file name to
 * actual file name. The loads/wind path takes .interface, .wind and .zip files, removes zips whose
 * names end in disp.zip, then drops any zip that has a matching "_interface" zip. The displacement
 * path takes .interfaceDisp and .zip files, removes zips ending in _interface.zip, then drops any
 * zip that has a matching "Disp" or "_interfaceDisp" zip. Both paths end in GetFileNames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace MELVENIX.Sesam.Wind.Helpers.File
{
    public static class InterfaceFile
    {

        /// <summary>
        /// All three searches cover the top directory only, and the set merges duplicate paths.
        /// There is no catch, so a missing folder throws to the caller.
        /// </summary>
        internal static HashSet<string> GetInterfaceLoadsAndWindFilesAndZipFiles(string folder)
        {
            var unfilteredFiles = new HashSet<string>();
            foreach (var file in Directory.GetFiles(folder, "*.interface", SearchOption.TopDirectoryOnly))
            {
                unfilteredFiles.Add(file);
            }
            foreach (var file in Directory.GetFiles(folder, "*.wind", SearchOption.TopDirectoryOnly))
            {
                unfilteredFiles.Add(file);
            }
            foreach (var file in Directory.GetFiles(folder, "*.zip", SearchOption.TopDirectoryOnly))
            {
                unfilteredFiles.Add(file);
            }
            return RemoveZipFilesWhenThereIsASimilarFileWithInterfacePrefix(RemoveDisplacementZipFiles(unfilteredFiles));
        }

        /// <summary>
        /// The suffix test ignores case through ToUpperInvariant, so "RUN1DISP.ZIP" and
        /// "run1_disp.zip" are both removed.
        /// </summary>
        internal static HashSet<string> RemoveDisplacementZipFiles(HashSet<string> files)
        {
            var filtered = new HashSet<string>();
            foreach (var file in files.Where(file => !file.ToUpperInvariant().EndsWith("DISP.ZIP")))
            {
                filtered.Add(file);
            }
            return filtered;
        }

        internal static HashSet<string> GetInterfaceDisplacementFilesAndZipFiles(string folder)
        {
            var unfilteredFiles = new HashSet<string>();
            foreach (var file in Directory.GetFiles(folder, "*.interfaceDisp", SearchOption.TopDirectoryOnly))
            {
                unfilteredFiles.Add(file);
            }
            foreach (var file in Directory.GetFiles(folder, "*.zip", SearchOption.TopDirectoryOnly))
            {
                unfilteredFiles.Add(file);
            }
            return RemoveZipFilesWhenThereIsASimilarFileWithInterfaceDispPrefix(RemovePureInterfaceZipFiles(unfilteredFiles));
        }

        /// <summary>
        /// Example: "case1_interface.zip" is removed and "case1.zip" is kept.
        /// </summary>
        private static HashSet<string> RemovePureInterfaceZipFiles(HashSet<string> files)
        {
            var filtered = new HashSet<string>();
            foreach (var file in files.Where(file => !file.ToUpperInvariant().EndsWith("_INTERFACE.ZIP")))
            {
                filtered.Add(file);
            }
            return filtered;
        }

        /// <summary>
        /// For a zip "case1.zip", the method looks for "case1Disp.zip" or
        /// "case1_interfaceDisp.zip", matching on file name only and ignoring case. If either
        /// exists, "case1.zip" is dropped and the Disp variant stays. Non-zip entries pass through
        /// unchanged. Each zip scans the whole set.
        /// </summary>
        internal static HashSet<string> RemoveZipFilesWhenThereIsASimilarFileWithInterfaceDispPrefix(HashSet<string> files)
        {
            var filtered = new HashSet<string>();
            foreach (var file in files)
            {
                string fileExtension = Path.GetExtension(file);
                if (string.Equals(fileExtension, ".ZIP", StringComparison.InvariantCultureIgnoreCase))
                {
                    string filenameWithDispAdded = Path.GetFileNameWithoutExtension(file) + "Disp" + fileExtension;
                    string filenameWithInterfaceDispAdded = Path.GetFileNameWithoutExtension(file) + ".interfaceDisp".Replace('.', '_') + fileExtension;
                    if (!files.Any(x => string.Equals(Path.GetFileName(x), filenameWithDispAdded, StringComparison.InvariantCultureIgnoreCase)) &&
                        !files.Any(x => string.Equals(Path.GetFileName(x), filenameWithInterfaceDispAdded, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        filtered.Add(file);
                    }
                }
                else
                {
                    filtered.Add(file);
                }
            }
            return filtered;
        }


        /// <summary>
        /// For "case1.zip", the zip is dropped when "case1_interface.zip" is in the set, so only
        /// the "_interface" variant remains. Other extensions pass through unchanged.
        /// </summary>
        internal static HashSet<string> RemoveZipFilesWhenThereIsASimilarFileWithInterfacePrefix(HashSet<string> files)
        {
            var filtered = new HashSet<string>();
            foreach (var file in files)
            {
                string fileExtension = Path.GetExtension(file);
                if (string.Equals(fileExtension, ".ZIP", StringComparison.InvariantCultureIgnoreCase))
                {
                    string filenameWithInterfaceAdded = Path.GetFileNameWithoutExtension(file) + "_interface" + fileExtension;
                    if (!files.Any(x => string.Equals(Path.GetFileName(x), filenameWithInterfaceAdded, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        filtered.Add(file);
                    }
                }
                else
                {
                    filtered.Add(file);
                }
            }
            return filtered;
        }

        /// <summary>
        /// Nothing is awaited, so the folder is read on the calling thread and the returned task is
        /// already complete.
        /// </summary>
        public static async Task<(Dictionary<string, string> fileNamesDictionary, HashSet<string> upperCased)> GetWindFileNames(string folder)
        {
            var fileNames = GetFileNames(GetInterfaceLoadsAndWindFilesAndZipFiles(folder), out var upperCased);
            return (fileNames, upperCased);
        }

        public static async Task<(Dictionary<string, string> fileNamesDictionary, HashSet<string> upperCased)> GetInterfaceDisplacementFileNames(string folder)
        {
            var fileNames = GetFileNames(GetInterfaceDisplacementFilesAndZipFiles(folder), out var upperCased);
            return (fileNames, upperCased);
        }

        /// <summary>
        /// upperCased ends up holding exactly the dictionary's keys. Dictionary.Add throws on a
        /// duplicate key, so two names that differ only by case, possible on a case-sensitive file
        /// system, raise an ArgumentException to the caller.
        /// </summary>
        private static Dictionary<string, string> GetFileNames(HashSet<string> fileNames, out HashSet<string> upperCased)
        {
            upperCased = new();
            var fileNamesDictionary = new Dictionary<string, string>();
            foreach (var fullFilePath in fileNames)
            {
                var fileName = Path.GetFileName(fullFilePath);
                var fileNameKey = Path.GetFileName(fullFilePath)?.ToUpperInvariant();

                if (fileNameKey is not null)
                {
                    upperCased.Add(fileNameKey);
                    fileNamesDictionary.Add(fileNameKey, fileName);
                }
            }
            return fileNamesDictionary;
        }
    }
}
