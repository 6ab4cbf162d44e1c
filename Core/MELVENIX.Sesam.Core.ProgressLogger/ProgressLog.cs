namespace MELVENIX.Sesam.Core.ProgressLogger
{
    public static class ProgressLog
    {
        /// <summary>
        /// Starts as a no-op so Log never needs a null check and is harmless before Initialize.
        /// </summary>
        private static IProgressLogger currentLogger = new NullProgressLogger();

        /// <summary>
        /// Initializes the current progress logger. Use this before any logging begins.
        /// </summary>
        public static void Initialize(IProgressLogger logger)
        {
            // A null argument falls back to the no-op logger, keeping currentLogger non-null.
            currentLogger = logger ?? new NullProgressLogger();
        }

        /// <summary>
        /// Logs a progress event with optional details.
        /// </summary>
        public static void Log(string eventType, object? details = null)
        {
            currentLogger.Log(eventType, details);
        }

        /// <summary>
        /// Optional cleanup if backend requires explicit disposal.
        /// </summary>
        public static void Dispose()
        {
            // Only disposable loggers are released; the disposed logger stays current, so later
            // Log calls go to it.
            if (currentLogger is IDisposable d)
                d.Dispose();
        }
    }
}
