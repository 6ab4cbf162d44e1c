using System;
using System.IO;
using System.Threading;

namespace MELVENIX.Sesam.Sif.Decoder;

public static class DirectoryExtensions
{
    private const int MaxNumberOfTries = 5;

    /// <remarks>
    /// Deleting a directory (folder) is not a trivial process. VisStart produces directories with files that have the
    /// read only attribute and do not close the file when they are done. In addition, there seems to be services
    /// (OneDrive) that do not release a directory almost immediately.
    /// This fuctions removes the read only attribute and will attempt to delete the directory (folder) multiple times,
    /// waiting 100ms more for each try (from 100ms to 400ms).
    /// </remarks>
    public static void DeleteFolder(this string path,
        bool recursive = true,
        bool throwOnFailureAfterMaxNumberOfTries = false,
        int maximumNumberOfTries = MaxNumberOfTries)
    {
        // Each try n that fails waits 100*n ms before the next, so with the default of 5 tries the
        // waits are 100, 200, 300 and 400 ms, and the fifth failure gets no wait.
        for (int n = 1; n <= maximumNumberOfTries; ++n)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(path);
                // A directory that is already gone counts as success, so the loop exits without
                // deleting anything and without throwing.
                if (!dir.Exists)
                    break;
                // Read-only flags are cleared before Delete, because a recursive delete fails on
                // read-only entries.
                RemoveReadOnlyAttribute(dir);
                dir.Delete(recursive);
                break;
            }
            catch (DirectoryNotFoundException)
            {
                break;
            }
            catch (Exception ex) when (ex is ArgumentNullException or PathTooLongException or ArgumentException)
            {
                // These exceptions come from a bad path argument, which a retry would not change,
                // so they are rethrown at once.
                throw;
            }
            catch (Exception)
            {
                if (n >= maximumNumberOfTries)
                {
                    if (throwOnFailureAfterMaxNumberOfTries)
                        throw;
                    break;
                }
                // After a failure that is not final, the method sleeps and goes round the loop
                // again.
                Thread.Sleep(TimeSpan.FromMilliseconds(100 * n));
            }
        }
    }

    /// <summary>
    /// Children are cleared before their parent. Only the ReadOnly bit is removed and all other
    /// attributes are kept.
    /// </summary>
    private static void RemoveReadOnlyAttribute(DirectoryInfo dir)
    {
        foreach (DirectoryInfo subDir in dir.GetDirectories())
            RemoveReadOnlyAttribute(subDir);
        foreach (FileInfo f in dir.GetFiles())
            if ((f.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                f.Attributes &= ~FileAttributes.ReadOnly;
        if ((dir.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            dir.Attributes &= ~FileAttributes.ReadOnly;
    }
}
