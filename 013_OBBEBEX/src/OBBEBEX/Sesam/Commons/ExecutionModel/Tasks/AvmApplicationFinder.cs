#nullable enable
using System.Runtime.CompilerServices;
using OBBEBEX.One.TaskExecution.ExecutionModel.Core;

namespace OBBEBEX.Sesam.Commons.ExecutionModel.Tasks
{
    /// <summary>
    /// Local application finder that plugs into the lookup through IApplicationFinder.
    /// </summary>
    public class AvmApplicationFinder : IApplicationFinder
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string FindApplicationDeploymentDirectory(string applicationId, string versionId)
        {
            return (string) null;
        }

        /// <summary>
        /// A null result means no executable was found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string? FindApplicationExecutable(string applicationId, string versionId, string? executableName = null)
        {
            return null;
        }
    }
}
