namespace OBBEBEX.One.TaskExecution.ExecutionModel.Core
{
    /// <summary>
    /// Specifies how to locate an application executable
    /// </summary>
    public interface IApplicationFinder
    {
        /// <summary>
        /// Finds the application deployment directory
        /// </summary>
        /// <param name="applicationId">The application identifier</param>
        /// <param name="versionId">The version id</param>
        /// <returns>Path to the deployment directory</returns>
        string FindApplicationDeploymentDirectory(string applicationId, string versionId);

        /// <summary>
        /// Finds the application executable
        /// </summary>
        /// <param name="applicationId">The application identifier</param>
        /// <param name="versionId">The version id</param>
        /// <param name="executableName">The executable name. Could be null</param>
        /// <returns>Full path to the executable file</returns>
        string FindApplicationExecutable(string applicationId, string versionId, string executableName = null);
    }
}
