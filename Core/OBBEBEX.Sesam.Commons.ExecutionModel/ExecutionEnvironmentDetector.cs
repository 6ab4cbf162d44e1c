/*
 * Classifies the run as local or cloud from the provider that CloudApplicationEnvironmentFactory
 * picks: no provider means local, a provider named AzureBatch maps to its own type, and any other
 * name maps to the general cloud type.
 */
#nullable enable
using OBBEBEX.Sesam.Commons.ExecutionModel.CloudProviders;
using System.Runtime.CompilerServices;

namespace OBBEBEX.Sesam.Commons.ExecutionModel
{
    /// <summary>
    /// Works out whether the code is running locally or in a cloud environment, and in which
    /// provider.
    /// </summary>
    public static class ExecutionEnvironmentDetector
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ExecutionEnvironmentType DetectExecutionEnvironment()
        {
            // This asks the factory twice, here and again for the name, and each request rescans
            // the providers' CanHandle checks.
            return IsCloudExecution() ? GetSpecificCloudEnvironment() : ExecutionEnvironmentType.Local;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCloudProvider()
        {
            return CloudApplicationEnvironmentFactory.GetProvider()?.ProviderName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCloudExecution()
        {
            return CloudApplicationEnvironmentFactory.GetProvider() != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ExecutionEnvironmentType GetSpecificCloudEnvironment()
        {
            // Unknown is reached only if this second request finds no provider.
            var provider = GetCloudProvider();
            return provider == null ? ExecutionEnvironmentType.Unknown : MapProviderToEnvironmentType(provider);
        }

        /// <summary>
        /// Maps a provider name onto an environment type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ExecutionEnvironmentType MapProviderToEnvironmentType(string providerName)
        {
            // The name must match exactly, so any other spelling or casing maps to Cloud.
            return providerName == "AzureBatch" ? ExecutionEnvironmentType.AzureBatch : ExecutionEnvironmentType.Cloud;
        }
    }
}
