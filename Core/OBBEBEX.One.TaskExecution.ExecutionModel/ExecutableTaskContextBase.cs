using System.ComponentModel;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Represents an execution context with property change notifications.
    /// </summary>
    public abstract partial class ExecutableTaskContextBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Represents task execution context property changed event arguments
        /// </summary>
        public class TaskContextPropertyChangedEventArgs : PropertyChangedEventArgs
        {
            /// <summary>
            /// Creates the arguments for a change of the named property, keeping the context that
            /// raised it.
            /// </summary>
            public TaskContextPropertyChangedEventArgs(string propertyName, INotifyPropertyChanged executableTaskContext)
                : base(propertyName)
            {
                // The setter is private, so the context is fixed at construction and handlers
                // can't replace it.
                ExecutableTaskContext = executableTaskContext;
            }

            /// <summary>
            /// Gets task execution context
            /// </summary>
            /// <remarks>That could be not null if the notification was completed on the same thread with a constructed context </remarks>
            public INotifyPropertyChanged ExecutableTaskContext { get; private set; }
        }
    }
}
