namespace MELVENIX.Sesam.Core.ProgressLogger {
    /// <summary>
    /// Sink for progress events, each identified by an event type string plus optional structured
    /// details.
    /// </summary>
    public interface IProgressLogger
    {
        /// <summary>
        /// Writes a progress event with optional structured details.
        /// </summary>
        void Log(string eventType, object? details = null);
    }
}
