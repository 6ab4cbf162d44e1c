namespace OBBEBEX.One.TaskExecution.ExecutionModel.Core
{
    /// <summary>
    /// Specifies the logging
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Logs an error message. The interface defines no other severity level.
        /// </summary>
        void LogError(string message);
    }
}
