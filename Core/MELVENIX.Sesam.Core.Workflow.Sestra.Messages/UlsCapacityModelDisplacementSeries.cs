/*
 * Pairs an optional capacity model with an optional array of displacement time steps.
 */
using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    public class UlsCapacityModelDisplacementSeries
    {
        public EntSGCMn? CapacityModel { get; set; }

        public DisplacementTimeStep[]? DisplacementTimeSteps { get; set; }
    }
}
