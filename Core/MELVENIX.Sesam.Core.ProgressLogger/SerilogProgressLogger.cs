/*
 * Writes progress events as compact JSON to one file through an asynchronous Serilog sink,
 * stamping each event with local time. The constructor starts a fresh file, and Dispose flushes
 * pending events.
 */
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Compact;
namespace MELVENIX.Sesam.Core.ProgressLogger
{
    public class LocalTimeEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            // Add a second timestamp in local time
            var localTime = DateTimeOffset.Now.ToString("o"); // ISO 8601 with offset
            // AddPropertyIfAbsent leaves an existing LocalTimestamp property untouched.
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("LocalTimestamp", localTime));
        }
    }
    public class SerilogProgressLogger : IProgressLogger, IDisposable
    {
        private readonly Logger logger;

        public SerilogProgressLogger(string filePath)
        {
            // Deleting first means each instance starts with an empty file instead of appending.
            if (File.Exists(filePath))
                File.Delete(filePath);

            logger = new LoggerConfiguration()
                .MinimumLevel.Information()
                .Enrich.With(new LocalTimeEnricher())
                .WriteTo.Async(a => a.File(
                                new CompactJsonFormatter(),
                                filePath,
                                shared: true,
                                flushToDiskInterval: TimeSpan.FromSeconds(1),
                                rollingInterval: RollingInterval.Infinite
                              ), blockWhenFull: false
                              )
                .CreateLogger();
        }

        public void Log(string eventType, object? details = null)
        {
            // The @ operator destructures details into structured JSON properties instead of
            // calling ToString.
            logger.Information("{EventType} {@Details}", eventType, details);
        }

        public void Dispose()
        {
            logger.Dispose();
        }
    }
}
