/*
 * Holds one element's node displacements and an optional array of doubles for a single
 * displacement step.
 */
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    public class ElementDisplacementTimeStep
    {
        public int ElementId { get; set; }

        public double[]? RdResRef { get; set; }

        public List<INodeDisplacement>? NodeDisplacements { get; set; }
    }
}
