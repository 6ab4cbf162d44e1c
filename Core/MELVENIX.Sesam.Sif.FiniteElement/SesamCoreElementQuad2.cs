/*
 * Quadrilateral layer of the curved-shell hierarchy that adds no behaviour of its own: both
 * constructors forward to SesamCoreElement25DCurved, one with node coordinates and one with only
 * thicknesses, so derived quadrilaterals share the curved-shell Jacobian and stress component
 * list.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Sif.Ellib.Cpp;
using static MELVENIX.Sesam.Sif.Ellib.Cpp.EllibCpp;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public class SesamCoreElementQuad2 : SesamCoreElement25DCurved
    {
        public SesamCoreElementQuad2(SesamFiniteElementType elementType, List<Point> nodeCoordinates, List<double> nodeThicknesses, SesamCoreContext sesamCoreContext) : base(elementType, nodeCoordinates, nodeThicknesses, sesamCoreContext) { }
        public SesamCoreElementQuad2(SesamFiniteElementType elementType,                               List<double> nodeThicknesses, SesamCoreContext sesamCoreContext) : base(elementType,                             nodeThicknesses, sesamCoreContext) { }
    }
}
