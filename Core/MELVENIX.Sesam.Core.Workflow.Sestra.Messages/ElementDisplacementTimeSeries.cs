/*
 * Pairs an external element ID with an optional array of displacement time steps.
 */
namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    public class ElementDisplacementTimeSeries
    {
        public int ElementIdExternal { get; set; }

        public DisplacementTimeStep[]? DisplacementTimeSteps { get; set; }
    }
}
