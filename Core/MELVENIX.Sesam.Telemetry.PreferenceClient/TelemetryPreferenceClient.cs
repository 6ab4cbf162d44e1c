using System;
using System.Threading.Tasks;
using MELVENIX.Sesam.Telemetry.PreferenceClient.DTO;
using MELVENIX.Sesam.Telemetry.PreferenceClient.Interfaces;

namespace MELVENIX.Sesam.Telemetry.PreferenceClient
{
    /// <summary>
    /// The workbench's preference client: reads the preference the <see cref="PreferenceHandler"/> keeps in the
    /// user's telemetry preferences file, off the calling thread.
    /// </summary>
    public class TelemetryPreferenceClient : ITelemetryPreferenceClient
    {
        private readonly IPreferenceHandler preferenceHandler = new PreferenceHandler(Array.Empty<IConsentMigration>());

        public Task<UserTelemetryPreference> GetTelemetryPreferenceAsync() => Task.Run(preferenceHandler.GetTelemetryPreference);
    }
}
