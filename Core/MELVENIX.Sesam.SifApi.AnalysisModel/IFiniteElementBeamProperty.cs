/*
 * Contract for beam properties at a single point, the type ISesamCoreElement.BeamPropertyInAPoint
 * returns: section, orientation point and eccentricity point.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface IFiniteElementBeamProperty
    {
        INodalSection Section { get; }

        Point Orientation { get; }

        Point Eccentricity { get; }
    }
}
