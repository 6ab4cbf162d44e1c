/*
 * Builds an IUlsThisModel by passing all six arguments unchanged to the UlsThisModel constructor,
 * so callers depend only on the interface and not on the concrete class.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public static class UlsThisModelFactory
    {
        public static IUlsThisModel Create(UlsAnalysisOptionSettings analysisOptionSettings, EntSGCMn capacityModel, ISestraResultQuery sestraResultQuery, IUlsFemModel femModel, EngineeringTolerances tolerances, UlsControlOptionSettings controlOptionSettings)
        {
            return new UlsThisModel(analysisOptionSettings, capacityModel, sestraResultQuery, femModel, tolerances, controlOptionSettings);
        }
    }
}
