/*
 * Triangular flat two-dimensional element. Its constructors forward to the flat 2D base, with or
 * without explicit node coordinates. The one override gives the centroid thickness by evaluating
 * thickness at (1/3, 1/3), which is the centroid of the reference triangle with corners (0,0),
 * (1,0) and (0,1).
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public class SesamCoreElementTria : SesamCoreElement2DFlat
    {
        private const double OneThird = 1.0 / 3.0;

        public SesamCoreElementTria(SesamFiniteElementType elementType,
            List<Point> nodeCoordinates, List<double> nodeThicknesses,
            SesamCoreContext sesamCoreContext) : base(elementType,  
            nodeCoordinates, nodeThicknesses, sesamCoreContext)
        {
        }

        public SesamCoreElementTria(SesamFiniteElementType elementType,
            List<double> nodeThicknesses, SesamCoreContext sesamCoreContext)
            : base(elementType, nodeThicknesses, sesamCoreContext)
        {
        }

        public override double ThicknessInTheCentroid() 
            => ThicknessInAPoint(new Point(OneThird, OneThird));
    }
}
