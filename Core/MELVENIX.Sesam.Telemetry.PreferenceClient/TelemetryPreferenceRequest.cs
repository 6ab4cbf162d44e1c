namespace MELVENIX.Sesam.Telemetry.PreferenceClient.DTO
{
    /// <summary>
    /// Body of a request that saves the user's choice, e.g. { "telemetryOption": "OptIn" }.
    /// </summary>
    public class TelemetryPreferenceRequest
    {
        public string TelemetryOption { get; set; }
    }
}
