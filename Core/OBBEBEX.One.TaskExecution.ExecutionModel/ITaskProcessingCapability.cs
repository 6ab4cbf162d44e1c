using System;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Specifies a capability of performing a defined set of tasks
    /// </summary>
    public interface ITaskProcessingCapability
    {
        /// <summary>
        /// Gets capability name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the version
        /// </summary>
        Version SupportedVersion { get; }
    }
}
