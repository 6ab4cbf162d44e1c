using GALDALOR.Sesam.Commons.ConceptCore;

namespace MELVENIX.SesamX.SesamWorkflows.Utilities;

/// <summary>
/// This class provides methods for building both absolute and relative paths by combining a root path with additional relative paths. It ensures proper path formatting and directory separation, with options for both absolute and relative path construction.
/// </summary>
public class PathBuilder
{
    /// <summary>
    /// Represents the maximum path length warning threshold.
    /// </summary>
    public static readonly uint MaxPathLengthWarning = 210;

    /// <summary>
    /// Represents the root path.
    /// </summary>
    private readonly string rootPath;

    /// <summary>
    /// Determines whether a relative path should be constructed.
    /// </summary>
    private readonly bool buildRelativePath;

    /// <summary>
    /// Initializes a new instance of the <see cref="PathBuilder"/> class with the specified root path.
    /// </summary>
    /// <param name="rootPath">The root path.</param>
    /// <param name="buildRelativePath">if set to <c>true</c> [build relative path].</param>
    private PathBuilder(string rootPath, bool buildRelativePath = false)
    {
        // The root is stored exactly as given. Combine returns a new builder, so an instance never
        // changes after construction.
        this.rootPath = rootPath;
        this.buildRelativePath = buildRelativePath;
    }

    /// <summary>
    /// Creates an absolute path builder with the specified root path.
    /// </summary>
    /// <param name="rootPath">The root path for the absolute path builder.</param>
    /// <returns>A PathBuilder object representing the absolute path builder.</returns>
    public static PathBuilder CreateAbsolutePathBuilder(string rootPath) => new PathBuilder(rootPath, false);

    /// <summary>
    /// Creates a relative path builder with an empty root to build relative paths.
    /// </summary>
    /// <returns>A PathBuilder object representing the relative path builder.</returns>
    public static PathBuilder CreateRelativePathBuilder() => new PathBuilder(string.Empty, true);

    /// <summary>
    /// Checks if the given path length exceeds the maximum path length warning threshold.
    /// </summary>
    /// <param name="path">The path to check for validity.</param>
    /// <returns>True if the path length is longer than the maximum path length warning threshold, otherwise false.</returns>
    public static bool IsPathTooLong(string path) => path.Length > MaxPathLengthWarning;

    /// <summary>
    /// Converts the path to its string representation.
    /// </summary>
    /// <returns>The string representation of the path.</returns>
    public string ToPath() => rootPath;

    /// <summary>
    /// Combines the root path with additional relative paths.
    /// </summary>
    /// <param name="relativePath">The relative path or file name to append to the root path.</param>
    /// <returns>The combined path.</returns>
    public PathBuilder Combine(string relativePath)
    {
        // Relative builders join strings with the platform separator. Absolute builders delegate
        // resolution to PathUtilities.GetAbsolutePath.
        string resultPath;
        if (buildRelativePath)
        {
            // An empty root yields relativePath alone, so the first Combine on a relative builder
            // adds no leading separator. For example "a" then "b" gives "a\b" on Windows.
            resultPath = string.IsNullOrEmpty(rootPath) ? relativePath : $"{rootPath}{Path.DirectorySeparatorChar}{relativePath}";
        }
        else
        {
            resultPath = PathUtilities.GetAbsolutePath(rootPath, relativePath);
        }

        return new PathBuilder(resultPath, buildRelativePath);
    }
}
