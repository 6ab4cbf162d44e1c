/*
 * Writes telemetry as one JSON object per line into rolling files through Serilog. The constructor
 * fixes the application name, version and session id as logger-level properties and sets up the
 * file sink. SetGlobalProperty stores extra key/value pairs, and Enrich merges them into each
 * event's Properties. Both LogEvent overloads end in a single Information call, so the event
 * fields become Serilog properties. MinimalJsonFormatter then writes the timestamp, any exception
 * and each non-null property, and Dispose releases the logger and its file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using Serilog;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Json;

namespace MELVENIX.Sesam.Telemetry.Logger
{
    public class EventLogger : ITelemetryLogger
    {
        /// <summary>
        /// Built once in the constructor; every write in this class goes through it.
        /// </summary>
        private readonly ILogger logger;

        // Store global properties separately
        private readonly Dictionary<string, string> globalProperties;
        /// <summary>
        /// Default output folder under the user's roaming application data folder, used when the
        /// constructor gets no logDirectory.
        /// </summary>
        public static readonly string TelemetryLogDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MELVENIX", "TelemetryData");
        /// <summary>
        /// Lies under the default directory even when a custom logDirectory is passed to the
        /// constructor.
        /// </summary>
        public static readonly string TelemetryPreferencesFilePath = Path.Combine(TelemetryLogDirectory, "Preferences", "telemetry_preference.json");

        /// <summary>
        /// Creates a new logger configured for structured log-file rotation.
        /// </summary>
        /// <param name="applicationName">Value attached to every event as the logger-level property <c>ApplicationName</c>.</param>
        /// <param name="version">Value attached to every event as the logger-level property <c>Version</c>.</param>
        /// <param name="sessionId">Value attached to every event as the logger-level property <c>SessionId</c>.</param>
        /// <param name="logDirectory">
        /// Directory where the JSON log files are written. Defaults to
        /// <c>%APPDATA%\MELVENIX\TelemetryData</c> when <paramref name="logDirectory"/> is <c>null</c>.
        /// </param>
        /// <param name="rollingInterval">
        /// Granularity at which Serilog rolls over to a new log file. Defaults to
        /// <see cref="RollingInterval.Hour"/>, producing one file per hour.
        /// </param>
        public EventLogger(
            string applicationName,
            string version,
            string sessionId,
            string logDirectory = null,
            RollingInterval rollingInterval = RollingInterval.Hour)
        {
            // The rolling sink inserts a period stamp before ".json", giving one file per session
            // and interval. The size limit is 1L << 30 = 1,073,741,824 bytes, and with
            // rollOnFileSizeLimit false Serilog stops writing to that file until the next
            // interval. shared lets several processes append to the same file, and only the 31
            // newest files are kept.
            logger = new LoggerConfiguration()
                .Enrich.WithProperty("ApplicationName", applicationName)
                .Enrich.WithProperty("Version", version)
                .Enrich.WithProperty("SessionId", sessionId)
                .WriteTo
                .File(new MinimalJsonFormatter(),
                    Path.Combine(logDirectory ?? TelemetryLogDirectory, $"{applicationName}-{sessionId}-.json"),
                    rollingInterval: rollingInterval,
                    fileSizeLimitBytes: 1L << 30, // 1 GB per file
                    rollOnFileSizeLimit: false,
                    shared: true,
                    flushToDiskInterval: TimeSpan.FromSeconds(15),
                    retainedFileCountLimit: 31)
                .CreateLogger();

            // Starts empty, so Enrich hands back the caller's dictionary untouched until a global
            // property is set.
            globalProperties = new Dictionary<string, string>();
        }

        public void SetGlobalProperty(string key, string value)
        {
            // Null, empty or whitespace values are dropped, so a stored key cannot be cleared this
            // way. A non-blank value replaces the earlier value for the same key.
            if (string.IsNullOrWhiteSpace(value)) return;
            globalProperties[key] = value;
        }

        /// <summary>
        /// Log an event.
        /// </summary>
        /// <param name="data"></param>
        public void LogEvent(IEventData data)
        {
            // Assigns back into the caller's object, so a caller's IEventData ends up holding the
            // merged copy whenever global properties exist.
            data.Properties = Enrich(data.Properties);

            // Arguments fill the named holes in order, and {@...} destructures the dictionaries
            // into JSON objects instead of calling ToString. The data's Timestamp,
            // ApplicationName, Version and SessionId are not passed, so the file shows Serilog's
            // event time and the constructor's values.
            logger.Information("{EventName} {Message} {OperationId} {ParentOperationId} {CorrelationId} {Category} {@Properties} {@Metrics}",
                data.EventName,
                data.Message,
                data.OperationId,
                data.ParentOperationId,
                data.CorrelationId,
                data.Category,
                data.Properties,
                data.Metrics);
        }

        /// <summary>
        /// Log an event.
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="properties"></param>
        /// <param name="metrics"></param>
        public void LogEvent(string eventName, Dictionary<string, string> properties = null, Dictionary<string, double> metrics = null)
        {
            // Null arguments override the initializer defaults, so Properties or Metrics reach the
            // inner overload as null.
            LogEvent(new EventData
            {
                Timestamp = DateTime.UtcNow,
                EventName = eventName,
                Properties = properties,
                Metrics = metrics
            });
        }

        public void LogError(string errorDescription)
        {
            // Logged at Error level as property ErrorDescription. No EventName and no global
            // properties are added.
            logger.Error("{ErrorDescription}", errorDescription);
        }

        /// <summary>
        /// Serilog's ILogger interface is not IDisposable, so the logger is cast to release the
        /// file sink.
        /// </summary>
        public void Dispose()
        {
            // Dispose logger
            (logger as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Returns a merged copy and never changes the input. Keys the event already has win:
        /// globals {Env: prod, Tenant: A} with properties {Env: test} give {Env: test, Tenant: A}.
        /// Null properties give a dictionary holding only the globals.
        /// </summary>
        private Dictionary<string, string> Enrich(Dictionary<string, string> properties)
        {
            if (globalProperties.Count == 0)
            {
                return properties;
            }

            var enrichedProperties = properties != null
                ? new Dictionary<string, string>(properties)
                : new Dictionary<string, string>();

            foreach (var kvp in globalProperties)
            {
                if (!enrichedProperties.ContainsKey(kvp.Key))
                {
                    enrichedProperties[kvp.Key] = kvp.Value;
                }
            }

            return enrichedProperties;
        }
    }


    /// <summary>
    /// Serilog formatter that writes only the timestamp, any exception and the properties. It omits
    /// the level and the message template, so Information and Error lines differ only by their
    /// properties.
    /// </summary>
    public class MinimalJsonFormatter : ITextFormatter
    {
        readonly JsonValueFormatter valueFormatter;
        private readonly bool ignoreNullProperties;

        public MinimalJsonFormatter(JsonValueFormatter valueFormatter = null, bool ignorePropertiesWithEmptyValues = true)
        {
            // "$type" is the key under which the value formatter writes a structure's type tag.
            this.valueFormatter = valueFormatter ?? new JsonValueFormatter("$type");
            ignoreNullProperties = ignorePropertiesWithEmptyValues;
        }

        public void Format(LogEvent logEvent, TextWriter output)
        {
            if (logEvent == null)
            {
                throw new ArgumentNullException(nameof(logEvent));
            }

            if (output == null)
            {
                throw new ArgumentNullException(nameof(output));
            }

            output.Write('{');
            output.Write("\"Timestamp\":\"");
            // Round-trip "O" format of the UTC time, ending in "Z".
            output.Write(logEvent.Timestamp.UtcDateTime.ToString("O", System.Globalization.CultureInfo.InvariantCulture));
            output.Write('\"');

            if (logEvent.Exception != null)
            {
                output.Write(",\"Exception\":");
                JsonValueFormatter.WriteQuotedJsonString(logEvent.Exception.ToString(), output);
            }

            if (logEvent.Properties.Count > 0)
            {
                foreach (var property in logEvent.Properties)
                {
                    // Only a scalar holding null counts as empty; empty strings and empty
                    // dictionaries are still written.
                    if (!ignoreNullProperties || !IsNullValue(property.Value))
                    {
                        // Remove the first character "@" of the default properties: message, props, metrics
                        var propertyKey = property.Key.StartsWith("@") ? property.Key.Substring(1) : property.Key;
                        // Timestamp is always written first, so every later member can safely
                        // start with a comma.
                        output.Write(',');
                        JsonValueFormatter.WriteQuotedJsonString(propertyKey, output);
                        output.Write(':');
                        valueFormatter.Format(property.Value, output);
                    }
                }
            }

            output.Write('}');
            // The newline gives newline-delimited JSON, one event per line.
            output.WriteLine();
        }

        private static bool IsNullValue(LogEventPropertyValue value) => value is ScalarValue scalar && scalar.Value == null;
    }
}
