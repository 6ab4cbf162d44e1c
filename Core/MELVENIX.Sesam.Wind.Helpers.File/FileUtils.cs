using System;
using System.IO;
using System.Threading;
using SesamWindModel;

namespace MELVENIX.Sesam.Wind.Helpers.File
{
    /// <summary>
    /// File access of the wind parts: paths kept under a root folder, long paths, and reads and writes
    /// that retry while another process (an analysis program, a virus scanner) still holds the file.
    /// </summary>
    public static class FileUtils
    {
        private const string DosDevicePathPrefix = @"\\?\";
        private const int MaxNumberOfTries = 5;
        private const int MillisecondsBetweenTries = 200;

        /// <summary>
        /// The full path of <paramref name="path"/> taken relative to <paramref name="root"/>; a path that
        /// leads out of the root folder is refused. A file name the workspace leaves unset (null, as an
        /// empty one) gives the root itself (the damage results' accumulation input resolves the screening model of
        /// every report type, which only the screening report needs).
        /// </summary>
        public static string GetValidatedPathUnderRoot(this string root, string path, bool forceLongPath = false)
        {
            var fullRoot = Path.GetFullPath(root);
            var fullPath = Path.GetFullPath(Path.Combine(fullRoot, path ?? string.Empty));
            var rootWithSeparator = Path.EndsInDirectorySeparator(fullRoot) ? fullRoot : fullRoot + Path.DirectorySeparatorChar;
            if (fullPath != fullRoot && !fullPath.StartsWith(rootWithSeparator, StringComparison.Ordinal))
            {
                throw new UnauthorizedAccessException($"The path '{path}' is not under '{root}'.");
            }

            return forceLongPath ? fullPath.GetLongPathIfNeeded(true) : fullPath;
        }

        /// <summary>
        /// The message without the exception type names ("System.IO.IOException: ") that a run's
        /// error text carries, for the status line.
        /// </summary>
        public static string RemoveKeywordsFromErrorMessage(string message)
        {
            return message == null ? null : System.Text.RegularExpressions.Regex.Replace(message, @"\b(\w+\.)*\w*Exception:\s*", string.Empty).Trim();
        }

        public static string GetLongPathIfNeeded(this string path, bool forceLongPath = false)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            path = path.Replace($"{Path.DirectorySeparatorChar}.{Path.DirectorySeparatorChar}", $"{Path.DirectorySeparatorChar}");
            // Only Windows knows the device prefix; elsewhere a long path is used as it is.
            if ((!forceLongPath && path.Length <= 200) || path.StartsWith(DosDevicePathPrefix) || !OperatingSystem.IsWindows())
            {
                return path;
            }

            return DosDevicePathPrefix + path;
        }

        /// <summary>
        /// Opens a reader (StreamReader, or another type built from a path) on the file, trying again
        /// while the file is held by another process.
        /// </summary>
        public static T StreamWithRetry<T>(string path, int numberOfTries = MaxNumberOfTries) where T : class
            => Retry(() => (T)Activator.CreateInstance(typeof(T), path), numberOfTries);

        public static StreamWriter StreamWriterWithRetry(string path, bool append)
            => Retry(() => new StreamWriter(path, append), MaxNumberOfTries);

        public static void UsingRetryableStreamWriter(string path, bool append, Action<StreamWriter> write)
        {
            using var writer = StreamWriterWithRetry(path, append);
            write(writer);
        }

        public static string ReadToEndWithRetry(string path)
            => Retry(() => System.IO.File.ReadAllText(path), MaxNumberOfTries);

        private static T Retry<T>(Func<T> open, int numberOfTries)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    return open();
                }
                catch (Exception e) when (attempt < numberOfTries && (e is IOException || e.InnerException is IOException) && e is not FileNotFoundException && e.InnerException is not FileNotFoundException)
                {
                    Thread.Sleep(MillisecondsBetweenTries);
                }
            }
        }

        /// <summary>
        /// The path of <paramref name="toPath"/> relative to <paramref name="fromPath"/>;
        /// <paramref name="fromIsDirectory"/> says that fromPath is a folder rather than a file in it.
        /// </summary>
        public static string MakeRelativePath(string fromPath, string toPath, bool fromIsDirectory = false)
        {
            var from = Path.GetFullPath(fromPath);
            return Path.GetRelativePath(fromIsDirectory ? from : Path.GetDirectoryName(from), Path.GetFullPath(toPath));
        }

        public static string UnescapedRelativeFilePath(Uri rootUri, Uri fileUri, string fileName)
        {
            var relative = Uri.UnescapeDataString(rootUri.MakeRelativeUri(fileUri).ToString());
            return string.IsNullOrEmpty(relative) ? fileName : relative;
        }

        public static void CopyFileAndSetNormalAttributes(string source, string destination)
        {
            System.IO.File.Copy(source, destination, true);
            System.IO.File.SetAttributes(destination, FileAttributes.Normal);
        }

        public static void DeleteFileIfExists(this string path)
        {
            if (System.IO.File.Exists(path))
            {
                System.IO.File.SetAttributes(path, FileAttributes.Normal);
                System.IO.File.Delete(path);
            }
        }

        public static bool TryToDeleteFile(string path)
        {
            try
            {
                DeleteFileIfExists(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool TryToDeleteFolder(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void EnsureDirectoryExists(string directory)
        {
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        public static string GetStructureFilePrefix(string completeFileName)
            => FileNames.GetStructureFilePrefix(completeFileName);

        public static string GenerateDirectoryNameForWaveWindCombination(this SesamWindExtensionSetUpWaveWindCombination combination)
            => combination == null ? string.Empty : GenerateDirectoryNameForWaveWindCombination(combination.Name, combination.UniqueId);

        /// <summary>
        /// Without a name the folder is just the unique id; with name "A" and id "x1" it is "A-x1".
        /// </summary>
        public static string GenerateDirectoryNameForWaveWindCombination(string name, string uniqueId)
            => (!string.IsNullOrEmpty(name) ? name + "-" : string.Empty) + uniqueId;
    }
}
