/*
 * Finds an application's deployment folder or executable through the first registered cloud
 * provider that recognises the current environment, or through a local application finder when
 * none does. Both public methods hand a cloud lookup and a local lookup to the shared generic
 * routine, which runs exactly one of them.
 */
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
            // An empty version is passed on unchanged, and the Azure Batch provider then reads the
            // unversioned package variable.
            return ExecuteApplicationLookup(applicationId, versionId,
                (cloud, id, version) => cloud.GetApplicationVersionInfo(id, version)?.DeploymentPath,
                (finder, id, version) => finder.FindApplicationDeploymentDirectory(id, version));
        }

        /// <summary>
        /// If the cloud record has no executable path, the default name is joined to the deployment
        /// folder, e.g. D:\pkg and app.exe give D:\pkg\app.exe; with no default name the result is
        /// null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string? FindApplicationExecutable(string applicationName, string requiredVersion,
            string? platform = null, string? defaultExecutableName = null)
        {
            // In the cloud a package holds the executable directly in its deployment folder.
            return ExecuteApplicationLookup(applicationName, requiredVersion,
                (cloud, id, version) => cloud.GetApplicationVersionInfo(id, version) is { } info
                    ? info.ExecutablePath ?? (defaultExecutableName == null ? null : Path.Combine(info.DeploymentPath, defaultExecutableName))
                    : null,
                (finder, id, version) => finder.FindApplicationExecutable(id, version, defaultExecutableName));
        }
        
        /// <param name="applicationId">e.g.GeniE</param>
        /// <param name="versionId">e.g. 9.1-02</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static T? ExecuteApplicationLookup<T>(string applicationId, string versionId,
            Func<ICloudApplicationEnvironment, string, string, T?> cloudLookup,
            Func<IApplicationFinder, string, string, T?> localLookup) where T : class
        {
            // Once a provider is found, its result is returned as it is, even when null, and the
            // local finder is not tried.
            var cloud = CloudApplicationEnvironmentFactory.GetProvider();
            if (cloud != null)
                return cloudLookup(cloud, applicationId, versionId);
            // Uses the context's current finder when one is set, else a new version-manager
            // finder.
            var finder = GALDALOR.Sesam.Commons.ExecutionModel.SesamExecutableContext.CurrentApplicationFinder ?? new Tasks.AvmApplicationFinder();
            return localLookup(finder, applicationId, versionId);
        }
    }
}
