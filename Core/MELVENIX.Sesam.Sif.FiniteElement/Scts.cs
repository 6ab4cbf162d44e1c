/*
 * Stress recovery for a six-node triangular shell element, built the same way as the quadrilateral
 * one: node coordinates are copied into per-axis arrays, and each stress request derives an
 * elastic material and then calls the native scts32Hub routine once per result point. Unlike the
 * quadrilateral, a result point may first be converted from xi/eta into area coordinates,
 * depending on which overload is called. The method that lists result points in global coordinates
 * always makes this conversion before mapping the points. Five stress values come back per point,
 * packed point-major into the result.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Sif.Ellib.Cpp;
using static MELVENIX.Sesam.Sif.Ellib.Cpp.EllibCpp;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public class Scts : SesamCoreElementTria2
    {
        private readonly double[] _y;
        private readonly double[] _x;
        private readonly double[] _z;
        /// <summary>
        /// One Material per thread, so parallel stress calls on the same element keep separate
        /// values.
        /// </summary>
        readonly ThreadLocal<Material> _material = new ThreadLocal<Material>(() => new Material());

        public Scts(SesamFiniteElementType elementType, List<Point> nodeCoordinates, List<double> nodeThicknesses, SesamCoreContext sesamCoreContext) : base(elementType, nodeCoordinates, nodeThicknesses, sesamCoreContext) 
        {
            List<Point> coordinates = NodeCoordinates;
            // NodeCoordinates must hold at least six points; indices 0 to 5 are copied.
            _x = new[] { coordinates[0].X, coordinates[1].X, coordinates[2].X, coordinates[3].X, coordinates[4].X, coordinates[5].X };
            _y = new[] { coordinates[0].Y, coordinates[1].Y, coordinates[2].Y, coordinates[3].Y, coordinates[4].Y, coordinates[5].Y };
            _z = new[] { coordinates[0].Z, coordinates[1].Z, coordinates[2].Z, coordinates[3].Z, coordinates[4].Z, coordinates[5].Z };
        }
        public Scts(SesamFiniteElementType elementType,                               List<double> nodeThicknesses, SesamCoreContext sesamCoreContext) : base(elementType,                             nodeThicknesses, sesamCoreContext)
        {
            // Building this element without node coordinates always throws.
            throw new Exception("Not implemented");
        }


        public override IBasicElementResult ComputeTheFiniteElementStresses(ISesamCoreMaterial material, List<Point> points, ElementLine lineA, ElementLine lineB, ElementLineCode lineCodeA, ElementLineCode lineCodeB, ElementSide side, 
            ElementLineStressOption stressOption, double[] globalDisplacements)
        {
            // This overload skips the area-coordinate conversion, so its points must already be in
            // area coordinates, while the single-line overload below converts them.
            return ComputeTheFiniteElementStresses(material, points,globalDisplacements, false);
        }

        public override IBasicElementResult ComputeTheFiniteElementStresses(ISesamCoreMaterial material, List<Point> points, ElementLine line, ElementSide side, ElementLineStressOption stressOption, double[] globalDisplacements)
        {
            return ComputeTheFiniteElementStresses(material, points, globalDisplacements,true);
        }


        public override IBasicElementResult ComputeTheFiniteElementStresses(ISesamCoreMaterial material, List<Point> points, double[] globalDisplacements, bool convertToAreaCoordinates=true)
        {
            double[] pointsArray = new double[3];
            // Example: T[0]=200 and T[1]=60 give a Poisson ratio of 0.3 and a Young's modulus of
            // 182.
            _material.Value.PoissonRatio = material.T[1] / material.T[0];
            _material.Value.YoungsModulus = material.T[0] * (1 - _material.Value.PoissonRatio * _material.Value.PoissonRatio);
            // Values for point k land at indices 5k to 5k+4.
            double[] sigma = new double[points.Count * 5];
            int counter = 0;
            foreach (Point point in points)
            {
                // With conversion on, each xi/eta point is mapped to area coordinates first;
                // otherwise its three coordinates are used directly.
                if (convertToAreaCoordinates)
                {
                    Point pointInAreaCoordinates = CoreDefinitions.ConvertXiEtaToAreaUnitCoordinatesSesam(new Point(point.X, point.Y, point.Z));
                    pointsArray[0] = pointInAreaCoordinates.X;
                    pointsArray[1] = pointInAreaCoordinates.Y;
                    pointsArray[2] = pointInAreaCoordinates.Z;
                }
                else
                {
                    pointsArray[0] = point.X;
                    pointsArray[1] = point.Y;
                    pointsArray[2] = point.Z;
                }

                // The single pointsArray buffer is refilled for every point before this input is
                // built.
                using (PinnedStressInputDataShellElements pinnedInputData = new PinnedStressInputDataShellElements(ElementNumber, _material.Value, _x, _y, _z, pointsArray, NodeThicknesses, globalDisplacements))
                {
                    using (PinnedStressOutputData pinnedOutputData = new PinnedStressOutputData(5))
                    {
                        scts32Hub(pinnedInputData.GetData(), pinnedOutputData.GetData());
                        // Five values per point, matching the five components of
                        // StressComponentSpecification.
                        double[] sigmaTemp = pinnedOutputData.GetSigmaArray();
                        for (int i = 0; i < 5; i++)
                        {
                            sigma[counter++] = sigmaTemp[i];
                        }
                    }
                }
            }
            return EllibElementResultFactory.Create(points, StressComponentSpecification(), sigma);
        }

        public override List<double> TheRegularIjkPlanesInGlobalCoordinates(List<Point> point)
        {
            // Result points are converted to area coordinates here regardless of their source,
            // before being mapped to global coordinates.
            List<Point> theResultPointsInAreaCoordinates = new List<Point>();
            foreach (var p in point)
                theResultPointsInAreaCoordinates.Add(CoreDefinitions.ConvertXiEtaToAreaUnitCoordinatesSesam(p));

            return SetUpTheRegularIjkPlanes(ComputeResultPointGlobalCoordinates(theResultPointsInAreaCoordinates));
        }

        private static List<double> SetUpTheRegularIjkPlanes(List<Point> theTransformedResultPointCoordinates)
        {
            // Five values per point: the one-based index, global X, Y and Z, and a trailing -1, 30
            // values for the six points read.
            return new List<double>()
            {
                1, theTransformedResultPointCoordinates[0].X, theTransformedResultPointCoordinates[0].Y, theTransformedResultPointCoordinates[0].Z, -1,
                2, theTransformedResultPointCoordinates[1].X, theTransformedResultPointCoordinates[1].Y, theTransformedResultPointCoordinates[1].Z, -1,
                3, theTransformedResultPointCoordinates[2].X, theTransformedResultPointCoordinates[2].Y, theTransformedResultPointCoordinates[2].Z, -1,
                4, theTransformedResultPointCoordinates[3].X, theTransformedResultPointCoordinates[3].Y, theTransformedResultPointCoordinates[3].Z, -1,
                5, theTransformedResultPointCoordinates[4].X, theTransformedResultPointCoordinates[4].Y, theTransformedResultPointCoordinates[4].Z, -1,
                6, theTransformedResultPointCoordinates[5].X, theTransformedResultPointCoordinates[5].Y, theTransformedResultPointCoordinates[5].Z, -1
            };
        }


    }
}
