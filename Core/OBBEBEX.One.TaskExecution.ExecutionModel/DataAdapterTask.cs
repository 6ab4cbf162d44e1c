/*
 * Wraps a sub-task that works on a different context. InputConverter derives the sub-task's
 * context from the parent data, and the sub-task runs on it. OutputConverter then receives the
 * parent data with the sub-task's EffectiveContext, to carry results back. The generic form keeps
 * both types, while the second form works on plain objects.
 */
using System;
using Allegro.TaskExecution;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    public class DataAdapterTask<TParentData, TData> : ExecutableTaskBase<TParentData>
    {
        private IExecutableTask<TData> subTask;
        private Func<TParentData, TData> inputConverter;
        private Action<TParentData, TData> outputConverter;

        protected override void ExecuteTask(IScope scope, TParentData data)
        {
            // OutputConverter runs only after the sub-task returns; if the sub-task throws,
            // nothing is written back. All three members must be set, as invoking a null delegate
            // or member throws.
            SubTask.Execute(scope, InputConverter(data));
            OutputConverter(data, SubTask.EffectiveContext);
        }

        public IExecutableTask<TData> SubTask
        {
            get => subTask;
            set => subTask = value;
        }

        public Func<TParentData, TData> InputConverter
        {
            get => inputConverter;
            set => inputConverter = value;
        }

        public Action<TParentData, TData> OutputConverter
        {
            get => outputConverter;
            set => outputConverter = value;
        }
    }

    public class DataAdapterTask : ExecutableTaskBase
    {
        private IExecutableTask subTask;
        private Func<object, object> inputConverter;
        private Action<object, object> outputConverter;

        protected override void ExecuteTask(IScope scope, object data)
        {
            // Unlike the generic form, the sub-task is called without the scope.
            SubTask.Execute(InputConverter(data));
            OutputConverter(data, SubTask.EffectiveContext);
        }

        public IExecutableTask SubTask
        {
            get => subTask;
            set => subTask = value;
        }

        public Func<object, object> InputConverter
        {
            get => inputConverter;
            set => inputConverter = value;
        }

        public Action<object, object> OutputConverter
        {
            get => outputConverter;
            set => outputConverter = value;
        }
    }
}
