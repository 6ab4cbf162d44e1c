#nullable enable
using System.Runtime.CompilerServices;

namespace OBBEBEX.Sesam.Commons.ExecutionModel.CloudProviders
{
    /// <summary>
    /// Represents information about an application version in a cloud execution environment
    /// </summary>
    public class ApplicationVersionInfo
    {
        /// <summary>
        /// Default version key used when no specific version is specified
        /// </summary>
        public const string DefaultVersion = null;
        private readonly string applicationId;
        private readonly string versionId;
        private readonly string deploymentPath;
        /// <summary>
        /// This is the only optional part of the record. The path, id and version are always given.
        /// </summary>
        private readonly string? executablePath;

        /// <summary>
        /// Initializes a new instance of the ApplicationVersionInfo class
        /// </summary>
        /// <param name="applicationId">The application identifier</param>
        /// <param name="versionId">The version identifier</param>
        /// <param name="deploymentPath">The physical deployment path</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApplicationVersionInfo(string applicationId, string versionId, string deploymentPath,
            string? executablePath = null)
        {
            this.applicationId = applicationId;
            this.versionId = versionId;
            this.deploymentPath = deploymentPath;
            // A relative executable path is taken as relative to the deployment path.
            this.executablePath = executablePath == null || IsAbsolutePath(executablePath)
                ? NormalizePath(executablePath)
                : NormalizePath(Path.Combine(deploymentPath, executablePath));
        }

        /// <summary>
        /// Gets the application identifier
        /// </summary>
        public string ApplicationId
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => applicationId;
        }

        /// <summary>
        /// Gets the version identifier
        /// </summary>
        public string VersionId
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => versionId;
        }

        /// <summary>
        /// Gets the physical deployment path
        /// </summary>
        public string DeploymentPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => deploymentPath;
        }

        /// <summary>
        /// Gets the executable full path
        /// </summary>
        public string? ExecutablePath
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => executablePath;
        }
        
        /// <summary>
        /// Helper for deciding whether a path needs to be placed under the deployment path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsAbsolutePath(string path)
        {
            return Path.IsPathRooted(path);
        }
        
        /// <summary>
        /// May return null, so callers must handle a missing result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string? NormalizePath(string path)
        {
            return string.IsNullOrEmpty(path) ? null : Path.GetFullPath(path);
        }
    }
}
