using System.Collections.Generic;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using MELVENIX.Sesam.Wind.Logger;
using System.Reflection;

namespace MELVENIX.Sesam.Wind.Helpers.File
{
    public static class ZipPack
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Store each output file in a separate zip archive.
        /// </summary>
        internal static void PackAllFilesInFolderWithThisExtension(string folder, string extension)
        {
            // Any failure, including a missing folder, is logged and swallowed, so callers get no
            // signal that nothing was packed.
            try
            {
                // The second argument of Directory.GetFiles is a search pattern, so the caller
                // passes something like "*.SIN", not a bare extension.
                var filesInFolder = Directory.GetFiles(folder, extension);
                foreach (var file in filesInFolder)
                    PackThisFile(file);
            }
            catch (Exception ex) { Log.Error(ex); }
        }

        /// <summary>
        /// New zip file is with same name as original file, but with new ".zip" extension.
        /// Not packing the file if it does not exist.
        /// </summary>
        /// <param name="file">The file to pack</param>
        /// <param name="addOldExtensionAsUnderscoreSuffixBeforeNewZipExtension"></param>
        internal static bool PackThisFile(string file, bool addOldExtensionAsUnderscoreSuffixBeforeNewZipExtension = false)
        {
            try
            {
                // For "C:\run\model.SIN" this gives "C:\run\model.zip"; with the suffix flag it
                // gives "C:\run\model_SIN.zip", which keeps files that differ only by extension
                // from landing in the same archive.
                var zipFileName = Path.ChangeExtension(file, ".zip");
                if (addOldExtensionAsUnderscoreSuffixBeforeNewZipExtension)
                {
                    var oldExtensionWithoutDot = Path.GetExtension(file).TrimStart('.');
                    zipFileName = Path.Combine(Path.GetDirectoryName(file) ?? string.Empty, Path.GetFileNameWithoutExtension(file) + "_" + oldExtensionWithoutDot + ".zip");
                }
                
                // ZipArchiveMode.Create fails on an existing file, so any earlier archive is
                // removed first.
                FileUtils.DeleteFileIfExists(zipFileName);
                using var zip = ZipFile.Open(zipFileName, ZipArchiveMode.Create);
                // The entry holds only the file name, with no folder part.
                zip.CreateEntryFromFile(file, Path.GetFileName(file));
                return true;
            }
            catch (Exception e)
            {
                // A missing source file also ends up here and returns false.
                Log.Error("Could not pack this file: " + file + ", ", e);
                return false;
            }
        }

        /// <summary>
        /// Note: both files must be inside supplied folder.
        /// </summary>
        /// <param name="folder">Root of operation</param>
        /// <param name="thisFile">Name of file to pack, must already be in folder</param>
        /// <param name="thatName">File inside the zip, will be copied to folder if not already there</param>
        /// <returns>True when successful</returns>
        public static bool PackThisFileWithThatNameInsideArchive(string folder, string thisFile, string thatName)
        {
            // The comparison ignores case, so "A.SIN" and "a.sin" count as the same name and no
            // copy is made.
            var copyFile = string.Equals(thisFile, thatName, StringComparison.InvariantCultureIgnoreCase) == false;
            if (copyFile)
                FileUtils.CopyFileAndSetNormalAttributes(FileUtils.GetValidatedPathUnderRoot(folder,thisFile), FileUtils.GetValidatedPathUnderRoot(folder,thatName));
            // The copy is packed under its own name, so the archive entry carries thatName and the
            // zip is named after thatName with its old extension as a suffix.
            var result = PackThisFile(FileUtils.GetValidatedPathUnderRoot(folder,thatName), true);
            // The temporary copy is removed even when packing failed, and thisFile is left in
            // place.
            if (copyFile)
                FileUtils.DeleteFileIfExists(FileUtils.GetValidatedPathUnderRoot(folder,thatName));
            return result;
        }

        /// <summary>
        /// Packs files and returns a list of missing ones. Always creates a new zip file in temp folder, replacing any existing one.
        /// </summary>
        /// <param name="absoluteFilePaths">Absolute paths</param>
        /// <param name="rootDirectoryPath">Root folder to strip off</param>
        /// <param name="zipFilenameWithoutExtension">In temp folder, without extension</param>
        /// <returns>Absolute paths of missing files</returns>
        public static (string zipFilePath, IList<string> missingFiles) PackTheseFiles(List<string> absoluteFilePaths, string rootDirectoryPath, string zipFilenameWithoutExtension)
        {
            string ZipFilePath()
            {
                return Path.ChangeExtension(Path.Combine(Path.GetTempPath(), zipFilenameWithoutExtension), ".zip");
            }
            var missingFiles = new List<string>();
            // The archive always lives in the temp folder, so two calls with the same name
            // overwrite each other.
            var zipFilePath = ZipFilePath(); // Make sure this file does not exist already
            if (System.IO.File.Exists(zipFilePath))
                System.IO.File.Delete(zipFilePath);

            using (var packageZip = ZipFile.Open(zipFilePath, ZipArchiveMode.Create))
            {
                // Distinct compares paths exactly, so the same file written with different casing
                // or separators is packed twice.
                foreach (var fileAbsolutePath in absoluteFilePaths.Distinct())
                {
                    if (!System.IO.File.Exists(fileAbsolutePath))
                    {
                        missingFiles.Add(fileAbsolutePath);
                        continue;
                    }
                    // Entries get paths relative to the root, which keeps the folder layout inside
                    // the archive.
                    var fileRelativePath = FileUtils.MakeRelativePath(rootDirectoryPath, fileAbsolutePath, true); // Relative paths in zip only!  
                    packageZip.CreateEntryFromFile(fileAbsolutePath, fileRelativePath);
                }

                return (zipFilePath, missingFiles);
            }
        }
    }
}
