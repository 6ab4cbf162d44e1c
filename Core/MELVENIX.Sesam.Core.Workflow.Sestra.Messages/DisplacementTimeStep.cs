/*
 * Carries node displacement arrays, keyed by integer, for one result case at one time instant.
 */
namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    public class DisplacementTimeStep
    {
        public int ResultCaseId { get; set; }

        public double Time { get; set; }

        public Dictionary<int, double[]> NodeDisplacements { get; set; }
    }
}
