using System;

namespace OBBEBEX.Sesam.Commons.ExecutionModel.CloudProviders
{
    /// <summary>
    /// Cloud provider interface.
    /// Provides methods to handle interactions with a specific cloud service (such as AWS, Azure etc).
    /// </summary>
    public interface ICloudApplicationEnvironment
    {
        /// <summary>
        /// Provider name.
        /// </summary>
        string ProviderName { get; }
        /// <summary>
        /// Get ApplicationVersionInfo from the cloud service.
        /// </summary>
        /// <param name="applicationId">Application id of ApplicationVersionInfo to retrieve.</param>
        /// <param name="versionId">Version ID of ApplicationVersionInfo to retrieve. If left empty, latest version ID is returned.</param>
        /// <returns>ApplicationVersionInfo object from the cloud service that has the provided Application ID and Version ID. </returns>
        ApplicationVersionInfo GetApplicationVersionInfo(string applicationId, string versionId = null);
        /// <summary>
        /// Determines if this cloud provider implementation can handle the requested environment
        /// </summary>
        /// <returns>True if this service provider can run on the provided environment</returns>
        bool CanHandle();
    }
}
