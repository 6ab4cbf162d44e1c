using System.Collections.Generic;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Specifies a task that is able to divide into sub-tasks
    /// </summary>
    public interface ICompositeExecutableTask
    {
        /// <summary>
        /// Gets list of sub-tasks
        /// </summary>
        IList<IExecutableTask> SubTasks { get; }
    }
}
