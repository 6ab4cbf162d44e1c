/*
 * Exposes the static Logger as a MEF-exported Microsoft.Extensions.Logging ILogger whose minimum
 * level comes from the imported LoggingConfiguration. Log formats each entry as the bracketed
 * level followed by the formatted text, then routes it by level with a timestamp: Information,
 * Warning and Trace go to Logger.WriteLine, Error and Critical to Logger.LogError, and Debug to
 * Logger.LogInfo. Dispose flushes Trace.
 */
namespace MELVENIX.Sesam.Core.Workflow.Network
{
    using Microsoft.Extensions.Logging;
    using System;
    using System.ComponentModel.Composition;

    [Export(typeof(ILogger))]
    public class LoggerWrapper : ILogger, IDisposable
    {
        [ImportingConstructor]
        public LoggerWrapper(Logging.LoggingConfiguration configuration)
        {
            this.MinimumLevel = configuration.LogLevel;
        }

        public LogLevel MinimumLevel { get; set; }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (!this.IsEnabled(logLevel))
            {
                return;
            }

            // The text already ends with a newline and the Logger call adds another, so each entry
            // is followed by a blank line.
            var message = $"[{logLevel}] - {formatter(state, exception)}{Environment.NewLine}";

            switch (logLevel)
            {
                case LogLevel.Information:
                {
                    Logger.WriteLine(message, true);
                    return;
                }
                case LogLevel.Error:
                case LogLevel.Critical:
                {
                    Logger.LogError(message, true);
                    return;
                }
                case LogLevel.Warning:
                case LogLevel.Trace:
                {
                    Logger.WriteLine(message, true);
                    return;
                }
                case LogLevel.Debug:
                {
                    // Debug output needs both MinimumLevel at or below Debug and Logger.LogVerbose
                    // set.
                    Logger.LogInfo(message, true);
                    return;
                }

                case LogLevel.None:
                {
                    return;
                }
                default:
                    throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null);
            }
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            if (logLevel == LogLevel.None)
            {
                return false;
            }

            // Relies on the LogLevel order Trace, Debug, Information, Warning, Error, Critical:
            // with MinimumLevel Warning, Information is dropped and Error passes.
            return logLevel >= this.MinimumLevel;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            // No scope is tracked; callers receive null.
            return null;
        }

        public void Dispose()
        {
            Logger.Flush();
        }
    }
}
