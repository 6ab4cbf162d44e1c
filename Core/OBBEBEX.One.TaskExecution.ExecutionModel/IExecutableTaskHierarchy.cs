namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Specifies how to resolve the task execution tree
    /// </summary>
    public interface IExecutableTaskHierarchy
    {
        /// <summary>
        /// Gets task execution tree root
        /// </summary>
        IExecutableTask RootExecutableTask { get; }

        /// <summary>
        /// Gets the parent executable task
        /// </summary>
        IExecutableTask ParentExecutableTask { get; }
    }
}
