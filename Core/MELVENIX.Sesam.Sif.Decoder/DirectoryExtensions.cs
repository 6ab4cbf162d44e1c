using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public static class DirectoryExtensions
    {
        private const int MaxNumberOfTries = 5;

        /// <summary>
        /// Deletes a folder and all its contents, clearing read-only attributes and retrying if the deletion fails.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "<Reviewed>")]
        public static void DeleteFolder(this string path, bool recursive = true, bool throwOnFailureAfterMaxNumberOfTries = false, int maximumNumberOfTries = MaxNumberOfTries)
        {
            // Tries are counted from 1, so the wait grows with each failure. If
            // maximumNumberOfTries is zero or less, the body never runs and nothing is deleted.
            for (int i = 1; i <= maximumNumberOfTries; i++)
            {
                try
                {
                    DirectoryInfo directoryInfo = new(path);
                    // A folder that is already gone counts as done, not as a failure.
                    if (!directoryInfo.Exists)
                        break;

                    // Read-only entries are cleared first so that Delete does not fail on them.
                    RemoveReadOnlyAttribute(directoryInfo); // Removes the read-only attribute from each file and subdirectory in the directory.
                    directoryInfo.Delete(recursive);
                    return;
                }
                catch (DirectoryNotFoundException)
                {
                    // DIRECTORY DOES NOT EXIST....
                    // Just exit the method without deleting anything.
                    return;
                }
                catch (Exception exception) when (exception is ArgumentNullException or PathTooLongException or ArgumentException)
                {
                    throw; // An exception that should not be caught, rethrow it.
                }
                catch (Exception) // Unknown exception, retry until the maximum number of tries is reached.
                {
                    // On the last try the error either propagates or is swallowed, depending on
                    // throwOnFailureAfterMaxNumberOfTries. Earlier tries fall through to the wait.
                    if (i >= maximumNumberOfTries)
                        if (throwOnFailureAfterMaxNumberOfTries)
                            throw;
                        else
                            return;
                }

                // Only reached after a failed try. With the default of 5 tries the waits are
                // 100+200+300+400 = 1000 ms, because the fifth failure returns or throws before
                // sleeping.
                Thread.Sleep(TimeSpan.FromMilliseconds(100 * i));
            }
        }

        /// <summary>
        /// Removes the read-only attribute from each file and subdirectory in the directory (recursive) and the directory itself.
        /// </summary>
        private static void RemoveReadOnlyAttribute(DirectoryInfo dir)
        {
            // Walks the whole tree, children before the folder itself, even when DeleteFolder was
            // called with recursive set to false.
            foreach (DirectoryInfo subDir in dir.GetDirectories())
                RemoveReadOnlyAttribute(subDir);

            foreach (FileInfo file in dir.GetFiles())
                if ((file.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    file.Attributes &= ~FileAttributes.ReadOnly;

            if ((dir.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                dir.Attributes &= ~FileAttributes.ReadOnly;
        }
    }
}
