/*
 * Declares the PropertyChanged event that listeners on a task context subscribe to.
 */
using System.ComponentModel;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    public abstract partial class ExecutableTaskContextBase
    {
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
