/*
 * Times an operation from construction until Dispose, then logs one telemetry event with the
 * collected properties and metrics plus the elapsed milliseconds. Properties and metrics can be
 * added until disposal, after which further additions and repeated Dispose calls are ignored.
 * Because Dispose does the logging, the class fits a using block.
 */
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry
{
    public sealed class TimedTelemetryEvent : IDisposable
    {
        private readonly ITelemetryLogger logger;
        private readonly string eventName;
        private readonly Dictionary<string, string> properties;
        private readonly Dictionary<string, double> metrics;
        private readonly Stopwatch eventElapsedStopwatch;
        private bool isDisposed;

        public TimedTelemetryEvent(ITelemetryLogger logger, string eventName, Dictionary<string, string> properties = null, Dictionary<string, double> metrics = null)
        {
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.eventName = eventName ?? throw new ArgumentNullException(nameof(eventName));
            // The caller's dictionaries are kept rather than copied, so the additions below also
            // change the caller's objects.
            this.properties = properties ?? [];
            this.metrics = metrics ?? [];

            this.eventElapsedStopwatch = Stopwatch.StartNew();
            this.isDisposed = false;
        }

        public void AddProperties(params (TelemetryProperties key, string value)[] additionalProperties)
        {
            if (this.isDisposed || additionalProperties == null)
            {
                return;
            }

            foreach ((TelemetryProperties key, string value) in additionalProperties)
            {
                // The key is the enum member's name, and a later value for the same key overwrites
                // the earlier one.
                this.properties[key.ToString()] = value;
            }
        }

        public void AddMetrics(IDictionary<string, double> additionalMetrics)
        {
            if (this.isDisposed || additionalMetrics == null)
            {
                return;
            }

            foreach (KeyValuePair<string, double> metric in additionalMetrics)
            {
                this.metrics[metric.Key] = metric.Value;
            }
        }

        public void Dispose()
        {
            if (this.isDisposed)
            {
                return;
            }

            this.eventElapsedStopwatch.Stop();

            // Works on a copy, so the duration is not written into the stored metrics. An existing
            // ElapsedMilliseconds entry is overwritten.
            Dictionary<string, double> metricsWithDuration = new(this.metrics)
            {
                ["ElapsedMilliseconds"] = this.eventElapsedStopwatch.ElapsedMilliseconds
            };

            this.logger.LogEvent(this.eventName, this.properties, metricsWithDuration);

            // Set only after LogEvent returns, so if logging throws, a later Dispose call tries
            // again.
            this.isDisposed = true;
        }
    }
}
