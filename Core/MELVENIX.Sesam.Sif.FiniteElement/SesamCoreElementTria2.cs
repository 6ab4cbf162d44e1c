/*
 * Triangular layer of the curved-shell hierarchy: it evaluates thickness at the centroid and
 * converts xi/eta points to area coordinates before the base class builds result-point
 * transformation matrices.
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
    public class SesamCoreElementTria2 : SesamCoreElement25DCurved
    {
        /// <summary>
        /// The area coordinates (1/3, 1/3) mark the triangle's centroid.
        /// </summary>
        private const double OneThird = 1.0 / 3.0;
        public SesamCoreElementTria2(SesamFiniteElementType elementType, List<Point> nodeCoordinates, List<double> nodeThicknesses, SesamCoreContext sesamCoreContext) : base(elementType, nodeCoordinates, nodeThicknesses, sesamCoreContext) { }
        public SesamCoreElementTria2(SesamFiniteElementType elementType,                               List<double> nodeThicknesses, SesamCoreContext sesamCoreContext) : base(elementType,                             nodeThicknesses, sesamCoreContext) { }


        public override double ThicknessInTheCentroid()
        {
            // Z is 0, so the thickness is evaluated at zero on the thickness axis.
            return ThicknessInAPoint(new Point(OneThird,OneThird,0));
        }

        public override List<TransformationMatrix> ResultPointTransformationMatrices(List<Point> pointsCartesian)
        {
            // The base class receives area coordinates, so callers pass xi/eta points and each one
            // is converted here, one to one and in order.
            List<Point> thePointsInAreaCoordinates = new List<Point>();
            foreach (var point in pointsCartesian)
                thePointsInAreaCoordinates.Add(CoreDefinitions.ConvertXiEtaToAreaUnitCoordinatesSesam(point));
            return base.ResultPointTransformationMatrices(thePointsInAreaCoordinates);
        }

    }
}
