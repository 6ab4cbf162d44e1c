using System;

namespace MELVENIX.Sesam.Telemetry.PreferenceClient.DTO
{
    /// <summary>
    /// The stored consent record: the choice, when it was made and under which policy version.
    /// </summary>
    public class UserTelemetryPreference
    {
        public TelemetryPreference TelemetryPreference { get; set; }

        public DateTime Timestamp { get; set; }

        public string TelemetryPolicyVersion { get; set; }
    }
}
