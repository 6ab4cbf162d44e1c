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
            [MethodImpl(MethodImplOptions.NoInlining)] get => "AzureBatch";
        }

        /// <summary>
        /// Checks if this provider can handle the current environment
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanHandle()
        {
            // A batch node hands its application packages to the task as environment variables.
            return GetAllInstalledApplicationEnvironmentVariables().Count > 0;
        }

        /// <summary>
        /// Gets application version information from Azure Batch environment variables
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApplicationVersionInfo? GetApplicationVersionInfo(string applicationId, string? versionId = default(string))
        {
            if (string.IsNullOrEmpty(versionId))
                return GetApplicationVersionInfoFromIdOnly(applicationId);
            var path = Environment.GetEnvironmentVariable(GetEnvironmentVariableName(applicationId, versionId));
            if (string.IsNullOrEmpty(path))
            {
                ListAllInstalledApplicationsBeforeFailing(applicationId);
                return null;
            }
            return new ApplicationVersionInfo(applicationId, versionId, path);
        }

        /// <summary>
        /// replaces dots with underscores, replaces dashes with underscores, and uppercases the string.
        /// all characters after underscore in the version ID are removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetApplicationEnvironmentVariable(string applicationId, string versionId, string value)
        {
            Environment.SetEnvironmentVariable(GetEnvironmentVariableName(applicationId, versionId), value);
        }

        /// <summary>
        /// The version may be null, which targets the unversioned variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DeleteApplicationEnvironmentVariable(string applicationId, string? versionId)
        {
            Environment.SetEnvironmentVariable(GetEnvironmentVariableName(applicationId, versionId), null);
        }

        /// <summary>
        /// With no version, the name covers the unversioned package.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetEnvironmentVariableName(string applicationId, string? versionId = default(string))
        {
            var name = applicationId;
            if (!string.IsNullOrEmpty(versionId))
            {
                var underscore = versionId.IndexOf('_');
                name += "_" + (underscore < 0 ? versionId : versionId.Substring(0, underscore));
            }
            return ApplicationPackagePrefix + name.Replace('.', '_').Replace('-', '_').ToUpperInvariant();
        }

        /// <summary>
        /// Gets application deployment path using only the application ID
        /// This is kept for backwards compatibility with unversioned deployments
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ApplicationVersionInfo? GetApplicationVersionInfoFromIdOnly(string applicationId)
        {
            var path = Environment.GetEnvironmentVariable(GetEnvironmentVariableName(applicationId));
            if (string.IsNullOrEmpty(path))
            {
                ListAllInstalledApplicationsBeforeFailing(applicationId);
                return null;
            }
            return new ApplicationVersionInfo(applicationId, ApplicationVersionInfo.DefaultVersion, path);
        }

        /// <summary>
        /// Lists every installed package before a lookup fails, so the failure report shows what
        /// was actually available.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ListAllInstalledApplicationsBeforeFailing(string applicationId)
        {
            Console.WriteLine($"Application package '{applicationId}' is not installed on this node. Installed packages:");
            foreach (var entry in GetAllInstalledApplicationEnvironmentVariables())
                Console.WriteLine($"  {entry.Key}={entry.Value}");
        }

        /// <summary>
        /// Keys are environment variable names, and values are their contents.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dictionary<string, string> GetAllInstalledApplicationEnvironmentVariables()
        {
            var variables = new Dictionary<string, string>();
            foreach (System.Collections.DictionaryEntry entry in Environment.GetEnvironmentVariables())
            {
                if (entry.Key is string name && name.StartsWith(ApplicationPackagePrefix, StringComparison.OrdinalIgnoreCase))
                    variables[name] = entry.Value as string ?? string.Empty;
            }
            return variables;
        }
    }
}
