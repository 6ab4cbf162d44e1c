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
            return default(ExecutionEnvironmentType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCloudProvider()
        {
            return (string) null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCloudExecution()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ExecutionEnvironmentType GetSpecificCloudEnvironment()
        {
            return default(ExecutionEnvironmentType);
        }

        /// <summary>
        /// Maps a provider name onto an environment type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ExecutionEnvironmentType MapProviderToEnvironmentType(string providerName)
        {
            return default(ExecutionEnvironmentType);
        }
    }
}
