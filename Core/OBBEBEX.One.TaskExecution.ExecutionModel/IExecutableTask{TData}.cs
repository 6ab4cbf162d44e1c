using System;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Specifies a one unit of work
    /// </summary>
    /// <typeparam name="TData">Type of a context data</typeparam>
    public interface IExecutableTask<TData>
        : IExecutableTask
    {
        /// <summary>
        /// Executes the task
        /// </summary>
        /// <param name="scope">The task scope</param>
        /// <param name="context">Execution content</param>
        void Execute(IScope scope, TData context);

        /// <summary>
        /// Gets the context of the latest execution
        /// </summary>
        TData EffectiveContext { get; }
    }
}
