/*
 * Locates installed applications through the default application version service. It returns
 * either an application's deployment directory or the path of its executable.
 */
#nullable enable
using System.Runtime.CompilerServices;
using OBBEBEX.One.TaskExecution.ExecutionModel.Core;
using MELVENIX.ApplicationVersionManager.Core;

namespace OBBEBEX.Sesam.Commons.ExecutionModel.Tasks
{
    public class AvmApplicationFinder : IApplicationFinder
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string FindApplicationDeploymentDirectory(string applicationId, string versionId)
        {
            var searcher = AppVersionServiceLocator.Default.AppVersionSearcher;
            // A null or empty version selects the searcher's default application rather than a
            // specific version.
            var application = string.IsNullOrEmpty(versionId)
                ? searcher.GetDefaultApplication(applicationId)
                : searcher.GetApplication(applicationId, versionId);
            // Null is returned when the searcher finds no application.
            return application?.InstallDir;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string? FindApplicationExecutable(string applicationId, string versionId, string? executableName = null)
        {
            try
            {
                // Unlike the directory lookup, the version is passed through unchanged here, with
                // no default-version branch.
                return AppVersionServiceLocator.Default.AppVersionSearcher.GetExecutablePath(applicationId, versionId, null, executableName);
            }
            catch (InvalidOperationException)
            {
                // The version manager knows no such application (or no folder for it).
                return null;
            }
        }
    }
}
