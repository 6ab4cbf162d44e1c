/*
 * One telemetry event record: fixed identifying fields plus free-form string properties and
 * numeric metrics. The first four members are marked Required.Always for Json.NET, meaning they
 * must be present and non-null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MELVENIX.Sesam.Telemetry.Logger
{
    public interface IEventData
    {
        [JsonProperty(Required = Required.Always)]
        DateTime Timestamp { get; set; }

        [JsonProperty(Required = Required.Always)]
        string EventName { get; set; }

        [JsonProperty(Required = Required.Always)]
        string ApplicationName { get; set; }

        [JsonProperty(Required = Required.Always)]
        string Version { get; set; }

        string Message { get; set; }

        string OperationId { get; set; }

        string ParentOperationId { get; set; }

        string SessionId { get; set; }

        string CorrelationId { get; set; }

        string Category { get; set; }

        /// <summary>
        /// Free-form string values.
        /// </summary>
        Dictionary<string, string> Properties { get; set; }

        /// <summary>
        /// Numeric measurements keyed by name.
        /// </summary>
        Dictionary<string, double> Metrics { get; set; }
    }
}
