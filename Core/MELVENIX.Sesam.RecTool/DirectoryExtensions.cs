using System;
using System.IO;
using System.Threading;

namespace MELVENIX.Sesam.RecTool
{
    /// <summary>
    /// Helper methods for working with directories.
    /// </summary>
    public static class DirectoryExtensions
    {
        private const int MaxNumberOfTries = 5;

        /// <summary>
        /// Create the directory for the given file path if the directory does not exist.
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <returns>Returns true if directory were created.</returns>
        public static bool CreateDirectoryIfDoesNotExist(this string filePath)
        {
            var dir = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Check that the file path belongs to the given directory.
        /// </summary>
        /// <param name="directoryPath">Directory path</param>
        /// <param name="filePath">File path</param>
        /// <returns>True if file exists and belongs to the given directory</returns>
        public static bool FileExistsInDirectory(this string directoryPath, string filePath)
        {
            // The trailing separator is forced so that a sibling such as "C:\data2" does not match
            // the prefix "C:\data"; full paths also resolve "..", so a relative escape like
            // "sub\..\..\x" fails the prefix test.
            directoryPath = Path.GetFullPath(directoryPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(filePath);
            // The comparison ignores case even on case-sensitive file systems, so two paths
            // differing only in case count as the same folder.
            var isInDirectory = fullPath.StartsWith(directoryPath, StringComparison.OrdinalIgnoreCase);

            return isInDirectory && File.Exists(fullPath);
        }

        /// <summary>
        /// Deletes a directory.
        /// Does not throw exceptions for any permission errors but performs multiple tries to delete the directory and removes any read-only flags. 
        /// </summary>
        /// <param name="path">Directory to be deleted.</param> 
        /// <param name="recursive">Remove files and folder recursively?</param>
        /// <param name="throwOnFailureAfterMaxNumberOfTries">Throw exception if a potential transient failure is still present after maximum number of tries. Default is no throwing of an exception.</param>
        /// <param name="maximumNumberOfTries">Maximum number of tries. Default is <see cref="MaxNumberOfTries"/>. Value must be one or larger.</param>
        /// <exception cref="ArgumentException">Directory path is an empty string ("") or contains only white spaces.</exception>
        /// <exception cref="PathTooLongException">The specified path, file name, or both exceed the system-defined maximum length. For example, for enumerating files on Windows-based platforms, paths must be less than 248 characters and file names must be less than 260 characters.</exception>
        /// <exception cref="ArgumentNullException">Directory path is null.</exception>
        /// <exception cref="IOException">Directory is read-only or contains one or more files or subdirectories and <paramref name="recursive"/> is false.-or-There is an open handle on the directory, and the operating system is Windows XP or earlier. This open handle can result from enumerating directories and files. For more information, see How to: Enumerate Directories and Files.</exception>
        public static void DeleteFolder(this string path, bool recursive = true, bool throwOnFailureAfterMaxNumberOfTries = false, int maximumNumberOfTries = MaxNumberOfTries)
        {
            // If maximumNumberOfTries is zero or less the loop never runs and nothing is deleted.
            for (int i = 1; i <= maximumNumberOfTries; i++)
            {
                try
                {
                    var directoryInfo = new DirectoryInfo(path);
                    // A folder that is already gone counts as success, so deleting twice is
                    // harmless.
                    if (!directoryInfo.Exists)
                        break;
                    // Read-only flags would make the delete fail, so they are cleared bottom-up on
                    // every child before the folder itself.
                    RemoveReadOnlyAttribute(directoryInfo);
                    directoryInfo.Delete(recursive);
                    break;
                }
                catch (DirectoryNotFoundException)
                {
                    break;
                }
                catch (Exception exception) when (exception is ArgumentException || exception is PathTooLongException || exception is ArgumentNullException)
                {
                    throw;
                }
                catch (Exception) 
                {
                    // Only the last failed try decides between throwing and silently returning;
                    // earlier failures are swallowed and retried.
                    if (i >= maximumNumberOfTries)
                    {
                        if (throwOnFailureAfterMaxNumberOfTries)
                            throw;
                        break;
                    }                    
                }

                // The back-off grows linearly: 100, 200, 300 and 400 ms between five tries, about
                // one second in all before giving up.
                Thread.Sleep(TimeSpan.FromMilliseconds(100 * i));
            }
        }

        private static void RemoveReadOnlyAttribute(DirectoryInfo dir)
        {
            foreach (var childDir in dir.GetDirectories())
                RemoveReadOnlyAttribute(childDir);
            foreach (var file in dir.GetFiles())
                if ((file.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    file.Attributes &= ~FileAttributes.ReadOnly;
            if ((dir.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                dir.Attributes &= ~FileAttributes.ReadOnly;
        }
    }
}
