/*
 * Implements the logger contract by discarding every event; ProgressLog's default.
 */
namespace MELVENIX.Sesam.Core.ProgressLogger {
    internal class NullProgressLogger : IProgressLogger
    {
        public void Log(string eventType, object? details = null)
        {
            // Do nothing
        }
    }
}
