using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Specifies a remote control ability
    /// </summary>
    /// <remarks>Aborting and suspending are supported</remarks>
    public interface ITaskController
    {
        /// <summary>
        /// Gets whether control is aborted
        /// </summary>
        bool IsAborted { get; }

        /// <summary>
        /// Gets whether control is suspended
        /// </summary>
        bool IsSuspended { get; }

        /// <summary>
        /// Suspends the control
        /// </summary>
        void Suspend();

        /// <summary>
        /// Resumes the suspended control
        /// </summary>
        void Resume();

        /// <summary>
        /// Aborts the control
        /// </summary>
        void Abort();
    }
}
