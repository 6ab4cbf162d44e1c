using System.Collections.Generic;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Specifies a task that declares the capabilities it can be processed with
    /// </summary>
    public interface IExecutableTaskCapability
    {
        /// <summary>
        /// Gets the capabilities
        /// </summary>
        IEnumerable<ITaskProcessingCapability> Capabilities { get; }
    }
}
