using System;
using System.Reflection;
using MELVENIX.One.Compute.Core.Extensions;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.StructureCompute;

/// <summary>
/// Describes one workspace file and derives its storage paths from the workspace directory and
/// names.
/// </summary>
public class FileInformation
{
    #region Static and Constant Fields

    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType!);
    internal const string BlobSubDirectoryMask = "**/";
    public const string UriSeparator = "/";

    #endregion

    #region Public Methods and Operators

    /// <summary>
    ///     Returns the file relative path from the workspace directory.
    ///     The file name may not be part of the relative path, i.e. it can be a directory.
    /// </summary>
    /// <returns>
    ///     The relative path. This will be an empty string when the file path is not part of the
    ///     workspace, but one of the other input directories.<br />
    ///     Will never be null.
    /// </returns>
    public string GetBlobName()
    {
        // Every occurrence of "WorkspaceName/" becomes the timestamped name. With names "Wsp" and
        // "Wsp_T1", "Wsp/run/a.txt" becomes "Wsp_T1/run/a.txt".
        var pathRelativeToWorkspace = FileUtils
            .UnescapedRelativeFilePath(new Uri(WorkspaceDirectory), new Uri(FilePathInWorkspace), FileName)
            .Replace($"{WorkspaceName}/", $"{WorkspaceNameTimeStamped}/");

        return pathRelativeToWorkspace;
    }

    /// <summary>
    ///     Returns the relative path from the workspace directory to the file.
    ///     The file name may or may not be part of the relative path, i.e. it can be a directory.
    /// </summary>
    /// <returns>The relative path. This will be an empty string when the path is not part of the workspace.</returns>
    public string GetRelativeFilePathForUploadToCloud()
    {
        var workspaceUri = new Uri(WorkspaceDirectory);
        var fileUri = new Uri(FilePathInWorkspace);

        // A base URI without a trailing slash treats its last segment as a file, so relative paths
        // would start with the workspace folder name.
        if (!workspaceUri.ToString().EndsWith(UriSeparator)) workspaceUri = workspaceUri.Append(UriSeparator);

        var unescapedRelativePath = FileUtils.UnescapedRelativeFilePath(workspaceUri, fileUri, FileName);

        // Checked first so the message string is only built when debug logging is on.
        if (Log.IsDebugEnabled)
            Log.Debug(
                $"{MethodBase.GetCurrentMethod()?.Name} - {nameof(workspaceUri)}: \"{workspaceUri}\", {nameof(fileUri)}: \"{fileUri}\", {nameof(unescapedRelativePath)}: \"{unescapedRelativePath}\"");

        if (unescapedRelativePath.Contains(UriSeparator))
        {
            // As described in BlobClient.GetDirectoryClient(Blobs.BlobVirtualDirectory).
            // To support existing code Azure Storage Blob client still treats forward slashes (/) equally with backward 
            // slashes (\) when passing URI strings to blob clients.
            unescapedRelativePath = BlobSubDirectoryMask + unescapedRelativePath;
        }

        return unescapedRelativePath;
    }

    #endregion

    public override string ToString()
    {
        return
            $"{GetType().Name} (WorkspaceDirectory: {WorkspaceDirectory}, TimestampedWorkspaceName: {WorkspaceNameTimeStamped}, FileName: {FileName})";
    }

    #region Public Properties

    /// <summary>
    ///     Gets or sets WorkspaceName.
    /// </summary>
    public string WorkspaceName { get; set; }


    /// <summary>
    ///     Gets or sets WorkspaceNameTimeStamped.
    /// </summary>
    public string WorkspaceNameTimeStamped { get; set; }

    /// <summary>
    ///     Gets or sets WorkspaceDirectory.
    /// </summary>
    public string WorkspaceDirectory { get; set; }

    /// <summary>
    ///     Gets or sets FileName.
    /// </summary>
    public string FileName { get; set; }

    /// <summary>
    ///     Gets or sets FilePathInWorkspace.
    /// </summary>
    public string FilePathInWorkspace { get; set; }

    #endregion
}
