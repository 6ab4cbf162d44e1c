using MELVENIX.Sesam.Telemetry.PreferenceClient.DTO;

namespace MELVENIX.Sesam.Telemetry.PreferenceClient.Interfaces
{
    /// <summary>
    /// Reads and writes the user's telemetry preference file.
    /// </summary>
    public interface IPreferenceHandler
    {
        /// <summary>
        /// Returns the stored preference, creating an Unset one when none is stored.
        /// </summary>
        UserTelemetryPreference GetTelemetryPreference();

        /// <summary>
        /// Stores the preference under the given policy version, trying up to <paramref name="retries"/> times while the
        /// file is locked; returns the preference that is stored afterwards.
        /// </summary>
        TelemetryPreference? SetUserPreference(TelemetryPreference preference, string policyVersion, int retries);
    }
}
