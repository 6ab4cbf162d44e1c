using System.Text;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
///     Simple utilities for working with paths and files.
/// </summary>
public static class PathUtilities
{
    /// <summary>
    ///     Decide if a given path is within a certain directory.
    /// </summary>
    /// <param name="directory">The directory.</param>
    /// <param name="file">The file.</param>
    /// <returns>
    ///     <c>true</c> if the <paramref name="file" /> is within <paramref name="directory" />; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsFileInDirectory(string directory, string file)
    {
        // Null, empty or whitespace on either side always answers false rather than throwing.
        if (string.IsNullOrWhiteSpace(directory) || string.IsNullOrWhiteSpace(file))
        {
            return false;
        }

        // Compares the file's parent folder, so a file directly inside the directory counts as
        // inside.
        string d = Path.GetDirectoryName(file);

        string d2 = Path.GetDirectoryName(directory);

        // Root paths have no directory name, so a root on either side answers false.
        if (d == null || d2 == null)
        {
            return false;
        }

        // Prefix match on uppercased text makes the test case-insensitive; the prefix must end at a
        // separator, so "C:\\Data2" does not match a directory of "C:\\Data".
        string dir = directory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).ToUpper(System.Globalization.CultureInfo.CurrentCulture);
        string du = d.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
        return du == dir || du.StartsWith(dir + Path.DirectorySeparatorChar);
    }

    /// <summary>
    ///     Gets the path of <paramref name="file" /> relative to the <paramref name="basePath" />.
    /// </summary>
    /// <param name="basePath">The base path.</param>
    /// <param name="filePath">The file path.</param>
    /// <returns>The relative path.</returns>
    public static string GetRelativePath(string basePath, string filePath)
    {
        // With no base the path is returned unchanged, so callers get an absolute path back.
        if (basePath == null)
        {
            return filePath;
        }

        if (filePath == null)
        {
            return null;
        }

        string fullPath = Path.GetFullPath(basePath);

        // The trailing backslash makes the Uri treat the base as a folder; without it the last
        // segment is dropped when relating.
        if (!fullPath.EndsWith("\\"))
        {
            fullPath += "\\";
        }

        // Uri needs absolute paths here; a relative filePath throws UriFormatException.
        var file = new Uri(filePath);
        var folder = new Uri(fullPath);
        // MakeRelativeUri yields escaped forward-slash text, e.g. "sub%20dir/a.xml", which becomes
        // "sub dir\\a.xml".
        return Uri.UnescapeDataString(folder.MakeRelativeUri(file).OriginalString).Replace('/', '\\');
    }

    /// <summary>
    ///     Gets the absolute path from the specified base and relative paths.
    /// </summary>
    /// <param name="basePath">The base path.</param>
    /// <param name="relativePath">The relative path.</param>
    /// <returns>The absolute path.</returns>
    public static string GetAbsolutePath(string basePath, string relativePath)
    {
        if (relativePath == null)
        {
            return null;
        }

        // Rooted paths ignore basePath; otherwise basePath must not be null or Path.Combine
        // throws.
        return Path.IsPathRooted(relativePath) ? Path.GetFullPath(relativePath) : Path.GetFullPath(Path.Combine(basePath, relativePath));
    }

    /// <summary>
    ///     Finds the common subpath from the specified list of paths.
    /// </summary>
    /// <param name="pathList">The path list.</param>
    /// <returns>The common subpath.</returns>
    public static string FindCommonSubPath(IEnumerable<string> pathList)
    {
        var result = new StringBuilder();

        // Lowercasing makes the comparison case-insensitive, and the result is returned in
        // lowercase.
        var parts = pathList.Select(x => x.ToLower().Split(Path.DirectorySeparatorChar)).ToList();

        int i = 0;
        // Stops at the shortest path; an empty list ends the loop at once and answers an empty
        // string.
        while (parts.Count > 0 && parts.All(s => s.Length > i))
        {
            string first = parts.First()[i];

            foreach (var subStrings in parts.Skip(1))
            {
                if (subStrings[i] != first)
                {
                    // A mismatch in the first segment answers empty, otherwise the segments
                    // matched so far, each with a trailing separator.
                    return i == 0 ? string.Empty : result.ToString(); ;
                }
            }

            result.Append(first + Path.DirectorySeparatorChar);
            i++;
        }

        return result.ToString();
    }

    /// <summary>
    ///     Normalizes the specified path.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <returns>The normalized path.</returns>
    /// <remarks>
    ///     The normalized result is an absolute path in uppercase without trailing backslash.
    /// </remarks>
    public static string NormalizePath(string path)
    {
        // Going through Uri.LocalPath accepts "file:" URIs too, but a relative path throws
        // UriFormatException.
        return string.IsNullOrEmpty(path) ? string.Empty : Path.GetFullPath(new Uri(path).LocalPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).ToUpperInvariant();
    }

}
