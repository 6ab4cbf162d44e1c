/*
 * Stress recovery for an eight-node quadrilateral shell element: the constructor copies the node
 * coordinates into per-axis arrays, and each stress request derives an elastic material from the
 * given material, then calls the native scqs32Hub routine once per result point. The five values
 * returned per point are packed into one array and wrapped as an element result whose component
 * order comes from StressComponentSpecification. The line and side overloads pass straight to the
 * point-based overload. A separate method lists the global coordinates of eight result points,
 * each tagged with its index.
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
    public class Scqs : SesamCoreElementQuad2
    {
        /// <summary>
        /// Per-axis node coordinates in node order, eight entries each, passed to the native
        /// routine for every point.
        /// </summary>
        private readonly double[] _y;
        private readonly double[] _x;
        private readonly double[] _z;
        /// <summary>
        /// One Material per thread, so concurrent stress calls on the same element do not overwrite
        /// each other's values.
        /// </summary>
        ThreadLocal<Material> _material=new ThreadLocal<Material>(() => new Material());

        public Scqs(SesamFiniteElementType elementType, List<Point> nodeCoordinates, List<double> nodeThicknesses, SesamCoreContext sesamCoreContext) : base(elementType, nodeCoordinates, nodeThicknesses, sesamCoreContext)
        {
            List<Point> coordinates = NodeCoordinates;
            // NodeCoordinates must hold at least eight points; only indices 0 to 7 are copied.
            _x = new[] { coordinates[0].X, coordinates[1].X, coordinates[2].X, coordinates[3].X, coordinates[4].X, coordinates[5].X, coordinates[6].X, coordinates[7].X };
            _y = new[] { coordinates[0].Y, coordinates[1].Y, coordinates[2].Y, coordinates[3].Y, coordinates[4].Y, coordinates[5].Y, coordinates[6].Y, coordinates[7].Y };
            _z = new[] { coordinates[0].Z, coordinates[1].Z, coordinates[2].Z, coordinates[3].Z, coordinates[4].Z, coordinates[5].Z, coordinates[6].Z, coordinates[7].Z };
        }

        public Scqs(SesamFiniteElementType elementType, List<double> nodeThicknesses, SesamCoreContext sesamCoreContext) : base(elementType, nodeThicknesses, sesamCoreContext)
        {
            // Building this element without node coordinates always throws.
            throw new Exception("Scqs.Scqs");
        }

        public override IBasicElementResult ComputeTheFiniteElementStresses(ISesamCoreMaterial material, List<Point> points, ElementLine lineA, ElementLine lineB, ElementLineCode lineCodeA, ElementLineCode lineCodeB, ElementSide side,
            ElementLineStressOption stressOption, double[] globalDisplacements)
        {
            // Line, side and stress option are ignored; every point is evaluated as given.
            return ComputeTheFiniteElementStresses(material, points, globalDisplacements,true);
        }

        public override IBasicElementResult ComputeTheFiniteElementStresses(ISesamCoreMaterial material, List<Point> points, ElementLine line, ElementSide side, ElementLineStressOption stressOption, double[] globalDisplacements)
        {
            return ComputeTheFiniteElementStresses(material, points, globalDisplacements, true);
        }

        public override IBasicElementResult ComputeTheFiniteElementStresses(ISesamCoreMaterial material, List<Point> points, double[] globalDisplacements, bool convertToAreaCoordinates=true)
        {
            // Example: T[0]=200 and T[1]=60 give a Poisson ratio of 0.3 and a Young's modulus of
            // 200*(1-0.09)=182.
            _material.Value.PoissonRatio = material.T[1] / material.T[0];
            _material.Value.YoungsModulus = material.T[0] * (1 - _material.Value.PoissonRatio * _material.Value.PoissonRatio);
            // Point-major layout: the values for point k occupy indices 5k to 5k+4.
            double[] sigma = new double[points.Count * 5];
            int counter = 0;
            foreach (Point point in points)
            {
                // The point's coordinates go to the native routine unchanged;
                // convertToAreaCoordinates has no effect for this element.
                using (PinnedStressInputDataShellElements pinnedInputData = new PinnedStressInputDataShellElements(ElementNumber, _material.Value, _x, _y, _z, point.Xyz, NodeThicknesses, globalDisplacements))
                {
                    using (PinnedStressOutputData pinnedOutputData = new PinnedStressOutputData(5))
                    {
                        scqs32Hub(pinnedInputData.GetData(), pinnedOutputData.GetData());
                        // The output buffer was sized for five values, matching the five
                        // components StressComponentSpecification lists.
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
            // At least eight points are needed, since the list is built from indices 0 to 7 of the
            // transformed coordinates.
            return SetUpTheRegularIjkPlanes(ComputeResultPointGlobalCoordinates(point));
        }

        private static List<double> SetUpTheRegularIjkPlanes(List<Point> theTransformedResultPointCoordinates)
        {
            // Four values per point: the one-based point index followed by its global X, Y and Z,
            // 32 values in all.
            return new List<double>()
            {
                1, theTransformedResultPointCoordinates[0].X, theTransformedResultPointCoordinates[0].Y, theTransformedResultPointCoordinates[0].Z,
                2, theTransformedResultPointCoordinates[1].X, theTransformedResultPointCoordinates[1].Y, theTransformedResultPointCoordinates[1].Z, 
                3, theTransformedResultPointCoordinates[2].X, theTransformedResultPointCoordinates[2].Y, theTransformedResultPointCoordinates[2].Z, 
                4, theTransformedResultPointCoordinates[3].X, theTransformedResultPointCoordinates[3].Y, theTransformedResultPointCoordinates[3].Z, 
                5, theTransformedResultPointCoordinates[4].X, theTransformedResultPointCoordinates[4].Y, theTransformedResultPointCoordinates[4].Z, 
                6, theTransformedResultPointCoordinates[5].X, theTransformedResultPointCoordinates[5].Y, theTransformedResultPointCoordinates[5].Z, 
                7, theTransformedResultPointCoordinates[6].X, theTransformedResultPointCoordinates[6].Y, theTransformedResultPointCoordinates[6].Z, 
                8, theTransformedResultPointCoordinates[7].X, theTransformedResultPointCoordinates[7].Y, theTransformedResultPointCoordinates[7].Z
            };
        }
    }

}
