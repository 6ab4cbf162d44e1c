#nullable enable
using OBBEBEX.One.TaskExecution.ExecutionModel.Core;
using OBBEBEX.Sesam.Commons.ExecutionModel.CloudProviders;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace OBBEBEX.Sesam.Commons.ExecutionModel
{
    /// <summary>
    /// Resolves where an application version is installed, either in a cloud environment or on the
    /// local machine.
    /// </summary>
    public static class ApplicationLocatorService
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FindApplicationDeploymentDirectory(string applicationId, string versionId = "")
        {
            return (string) null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string? FindApplicationExecutable(string applicationName, string requiredVersion,
            string? platform = null, string? defaultExecutableName = null)
        {
            return null;
        }
        
        /// <param name="applicationId">e.g.GeniE</param>
        /// <param name="versionId">e.g. 9.1-02</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static T? ExecuteApplicationLookup<T>(string applicationId, string versionId,
            Func<ICloudApplicationEnvironment, string, string, T?> cloudLookup,
            Func<IApplicationFinder, string, string, T?> localLookup) where T : class
        {
            return default(T);
        }
    }
}
