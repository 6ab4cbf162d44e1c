namespace MELVENIX.Sesam.Telemetry.PreferenceClient.DTO
{
    /// <summary>
    /// The user's telemetry consent.
    /// </summary>
    public enum TelemetryPreference
    {
        Unset,
        OptIn,
        OptOut
    }
}
