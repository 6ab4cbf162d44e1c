using MELVENIX.Sesam.Telemetry.PreferenceClient.DTO;

namespace MELVENIX.Sesam.Telemetry.PreferenceClient.Interfaces
{
    /// <summary>
    /// A change applied to a stored preference when it is read, e.g. a consent reset after a policy change.
    /// </summary>
    public interface IConsentMigration
    {
        bool ShouldApply(UserTelemetryPreference preference);

        UserTelemetryPreference Apply(UserTelemetryPreference preference);
    }
}
