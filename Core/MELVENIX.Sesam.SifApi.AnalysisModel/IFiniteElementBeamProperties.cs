/*
 * Contract for beam properties of an element: a list of sections, lists of nodal orientation and
 * eccentricity points, and a scalar Delta.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface IFiniteElementBeamProperties
    {
        List<INodalSection> Sections { get; }

        List<Point> NodalOrientations { get; }

        List<Point> NodalEccentricities { get; }

        double Delta { get; }
    }
}
