namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Specifies the task control event coordination 
    /// </summary>
    public interface IControlEventCoordination
    {
        /// <summary>
        /// Checks if abort or suspencion is controlled
        /// </summary>
        void CheckIfSuspendOrAbort();

        /// <summary>
        /// Exits execution if the control is aborted
        /// </summary>
        void ExitIfJobIsAborted();

        /// <summary>
        /// Waits while the control is suspended
        /// </summary>
        void WaitIfJobIsSuspended();
    }
}
