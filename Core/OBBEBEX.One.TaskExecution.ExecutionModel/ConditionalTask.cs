/*
 * Chooses between two child tasks by a predicate on the context: Then when If returns true, Else
 * otherwise.
 */
using System;
using Allegro.TaskExecution;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    public class ConditionalTask<TData> : ExecutableTaskBase<TData>
    {
        private Func<TData, bool> condition;
        private IExecutableTask<TData> thenTask;
        private IExecutableTask<TData> elseTask;

        public ConditionalTask()
        {
        }

        public Func<TData, bool> If
        {
            get => condition;
            set => condition = value;
        }

        public IExecutableTask<TData> Then
        {
            get => thenTask;
            set => thenTask = value;
        }

        public IExecutableTask<TData> Else
        {
            get => elseTask;
            set => elseTask = value;
        }

        protected override void ExecuteTask(IScope data, TData context)
        {
            IExecutableTask<TData> taskAlternative;
            taskAlternative = If(context) ? Then : Else;

            // A missing branch means nothing runs. The chosen task receives only the scope, not
            // this context. If must be set, since invoking a null delegate throws.
            taskAlternative?.Execute(data);
        }
    }
}
