namespace MELVENIX.ApplicationVersionManager.Core.Log
{
    /// <summary>
    /// Defines the minimum set of levels recognized by the system, that is
    /// <c>INFO</c>, <c>WARN</c>, <c>ERROR</c> and <c>FATAL</c>.
    /// </summary>

    enum Level
    {
        /// <summary>
        /// The <c>INFO</c> level designates informational messages
        /// that highlight the progress of the application at
        /// coarse-grained level.
        /// </summary>
        Info = 2,

        /// <summary>
        /// The <c>WARN</c> level designates potentially
        /// harmful situations.
        /// </summary>
        Warn = 4,

        /// <summary>
        /// The <c>ERROR</c> level designates error events that
        /// might still allow the application to continue running.
        /// </summary>
        Error = 8,

        /// <summary>
        /// The <c>FATAL</c> level designates very severe
        /// error events that will presumably lead the application to
        /// abort.
        /// </summary>
        Fatal = 16,

        /// <summary>
        /// The <c>All</c> level designates the lowest level.
        /// </summary>
        All = Info | Warn | Error | Fatal
    }
}
