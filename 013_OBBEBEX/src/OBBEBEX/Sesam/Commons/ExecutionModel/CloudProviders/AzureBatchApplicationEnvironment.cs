#nullable enable
using OBBEBEX.Sesam.Commons.ExecutionModel.CloudProviders;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OBBEBEX.Sesam.Commons.ExecutionModel.CloudProviders
{
    /// <summary>
    /// Azure Batch-specific implementation of ICloudApplicationEnvironment
    /// </summary>
    public class AzureBatchApplicationEnvironment : ICloudApplicationEnvironment
    {
        /// <summary>
        /// Azure Batch application package prefix for environment variables
        /// </summary>
        public const string ApplicationPackagePrefix = "AZ_BATCH_APP_PACKAGE_";

        /// <summary>
        /// Gets the provider name
        /// </summary>
        public string ProviderName
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => (string) null;
        }

        /// <summary>
        /// Checks if this provider can handle the current environment
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanHandle()
        {
            return true;
        }

        /// <summary>
        /// Gets application version information from Azure Batch environment variables
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApplicationVersionInfo? GetApplicationVersionInfo(string applicationId, string? versionId = default(string))
        {
            return null;
        }

        /// <summary>
        /// replaces dots with underscores, replaces dashes with underscores, and uppercases the string.
        /// all characters after underscore in the version ID are removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetApplicationEnvironmentVariable(string applicationId, string versionId, string value)
        {
        }

        /// <summary>
        /// The version may be null, which targets the unversioned variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DeleteApplicationEnvironmentVariable(string applicationId, string? versionId)
        {
        }

        /// <summary>
        /// With no version, the name covers the unversioned package.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetEnvironmentVariableName(string applicationId, string? versionId = default(string))
        {
            return (string) null;
        }

        /// <summary>
        /// Gets application deployment path using only the application ID
        /// This is kept for backwards compatibility with unversioned deployments
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ApplicationVersionInfo? GetApplicationVersionInfoFromIdOnly(string applicationId)
        {
            return null;
        }

        /// <summary>
        /// Lists every installed package before a lookup fails, so the failure report shows what
        /// was actually available.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ListAllInstalledApplicationsBeforeFailing(string applicationId)
        {
        }

        /// <summary>
        /// Keys are environment variable names, and values are their contents.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dictionary<string, string> GetAllInstalledApplicationEnvironmentVariables()
        {
            return (Dictionary<string, string>) null;
        }
    }
}
