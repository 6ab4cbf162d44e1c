namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Specifies a one unit of work
    /// </summary>
    public interface IExecutableTask
    {
        /// <summary>
        /// Executes the task
        /// </summary>
        /// <param name="scope">The task scope</param>
        /// <param name="context">Execution context</param>
        void Execute(IScope scope, object context);

        /// <summary>
        /// Gets the context of the latest execution
        /// </summary>
        object EffectiveContext => null;
    }
}
