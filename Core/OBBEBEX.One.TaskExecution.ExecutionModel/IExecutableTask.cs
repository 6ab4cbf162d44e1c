namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Specifies a one unit of work
    /// </summary>
    public interface IExecutableTask : Allegro.TaskExecution.ITask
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

        /// <summary>
        /// Gets the priority a job of this task is queued with
        /// </summary>
        int Priority => 1;

        /// <summary>
        /// Gets the task identifier
        /// </summary>
        Guid TaskId => this is IGloballyIdentifiable identifiable ? identifiable.Oid : Guid.Empty;

        /// <summary>
        /// Runs the task as a job task, with the execution context as its context
        /// </summary>
        void Allegro.TaskExecution.ITask.Execute(Allegro.TaskExecution.IExecutionContext context) => Execute(null, context);
    }
}
