/*
 * Forwards error messages to one process-wide ILogger; until Initialize supplies a non-null
 * logger, messages are dropped.
 */
using Allegro.TaskExecution;

namespace OBBEBEX.One.TaskExecution.ExecutionModel.Core
{
    public static class Logger
    {
        private static ILogger logger;

        public static void Initialize(ILogger log)
        {
            logger = log;
        }

        public static void LogError(string message)
        {
            logger?.LogError(message);
        }
    }
}
