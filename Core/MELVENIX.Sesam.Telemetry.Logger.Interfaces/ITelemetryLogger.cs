/*
 * Contract for a telemetry logger: store global properties, log events by name with dictionaries
 * or as one record, log error text, and dispose.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Telemetry.Logger.Interfaces
{
    public interface ITelemetryLogger
    {
        void SetGlobalProperty(string key, string value);

        void LogEvent(string eventName, Dictionary<string, string> properties = null, Dictionary<string, double> metrics = null);

        void LogEvent(IEventData data);

        void LogError(string errorDescription);

        void Dispose();
    }
}
