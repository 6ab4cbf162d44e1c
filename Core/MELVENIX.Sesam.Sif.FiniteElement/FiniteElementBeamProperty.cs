/*
 * An immutable holder that pairs one nodal section with its orientation and eccentricity points,
 * all fixed in the constructor.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public class FiniteElementBeamProperty : SifApi.AnalysisModel.IFiniteElementBeamProperty
    {
        public FiniteElementBeamProperty(INodalSection section, Point orientation, Point eccentricity)
        {
            Section = section;
            Orientation = orientation;
            Eccentricity = eccentricity;
        }
        public INodalSection Section { get; }
        public Point Orientation { get; }
        public Point Eccentricity { get; }
    }
}
