using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace GALDALOR.Sesam.Wind.ExecutionModel
{
    /// <summary>
    /// A named kind of load-case analysis and the factory that builds a new task chain for it.
    /// </summary>
    public class WindAnalysisTaskDefinition
    {
        private readonly Func<IExecutableTask> taskFactory;

        public WindAnalysisTaskDefinition(string name, string description, Func<IExecutableTask> taskFactory)
        {
            Name = name;
            Description = description;
            this.taskFactory = taskFactory;
        }

        public string Name { get; }

        public string Description { get; }

        /// <summary>A new chain on every call, so chains are never shared between runs.</summary>
        public IExecutableTask CreateTask() => taskFactory();
    }
}
