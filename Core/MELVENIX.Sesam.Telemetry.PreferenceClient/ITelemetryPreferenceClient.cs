using System.Threading.Tasks;
using MELVENIX.Sesam.Telemetry.PreferenceClient.DTO;

namespace MELVENIX.Sesam.Telemetry.PreferenceClient.Interfaces
{
    /// <summary>Reads the user's telemetry preference for the workbench (startup consent prompt and preferences).</summary>
    public interface ITelemetryPreferenceClient
    {
        Task<UserTelemetryPreference> GetTelemetryPreferenceAsync();
    }
}
