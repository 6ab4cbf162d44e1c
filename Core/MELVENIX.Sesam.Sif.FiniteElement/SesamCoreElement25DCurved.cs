/*
 * Base for curved shell elements treated as 2.5-dimensional: the mid-surface comes from the node
 * coordinates and the through-thickness direction from each node's transformation matrix. It fixes
 * the five stress components that such elements report and computes the Jacobian at a point in
 * natural coordinates. The Jacobian combines the basis functions, their derivatives and per-node
 * thickness functions evaluated at the point's Z coordinate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public class SesamCoreElement25DCurved:SesamCoreElement
    {
        public SesamCoreElement25DCurved(SesamFiniteElementType elementType, List<Point> nodeCoordinates, List<double> nodeThicknesses, SesamCoreContext sesamCoreContext) : base(elementType, nodeCoordinates, nodeThicknesses, false, sesamCoreContext) { }
        public SesamCoreElement25DCurved(SesamFiniteElementType elementType,                               List<double> nodeThicknesses, SesamCoreContext sesamCoreContext) : base(elementType,                             nodeThicknesses, false, sesamCoreContext) { }

        public override RdstressCompRef[] StressComponentSpecification()
        {
            // The order here sets how each run of five stress values per point is read by the
            // derived elements.
            return new[] { RdstressCompRef.RdsigmaX, RdstressCompRef.RdsigmaY, RdstressCompRef.RdsigmaXY, RdstressCompRef.RdmincmX, RdstressCompRef.RdmincmY };
        }

        public override Jacobi TheJacobiInAPoint(Point point)
        {
            List<double> N;
            BasisFunctions.N(out N, point);
            List<double[]> DNr;
            BasisFunctions.DNr(out DNr, point);
            // There must be one basis function value and one derivative pair per node; otherwise
            // an exception is thrown.
            if (N.Count == NodeCoordinates.Count && DNr.Count == NodeCoordinates.Count)
            {
                List<TransformationMatrix> nodalTransformationMatrices=NodalTransformationMatrices();
                double[] theItems = new double[9];
                for (int i = 0; i < NodeCoordinates.Count; i++)
                {
                    // Each node's position is moved off the mid-surface along the third row of its
                    // transformation matrix, T[6] to T[8], by the thickness function evaluated at
                    // point.Z.
                    var p1 = NodeCoordinates[i].X + ThicknessFunctions[i].Value(point.Z) * nodalTransformationMatrices[i].T[6];
                    var p2 = NodeCoordinates[i].Y + ThicknessFunctions[i].Value(point.Z) * nodalTransformationMatrices[i].T[7];
                    var p3 = NodeCoordinates[i].Z + ThicknessFunctions[i].Value(point.Z) * nodalTransformationMatrices[i].T[8];
                    // Used for the third Jacobian column: the thickness derivative times the basis
                    // value gives the change of position across the thickness.
                    var p4 = ThicknessFunctions[i].Derivative() * N[i];

                    // theItems is a row-major 3x3 matrix: indices 0, 3 and 6 form the column of
                    // derivatives of X, Y and Z along the first natural axis, and 1, 4 and 7 the
                    // second.
                    theItems[0] = theItems[0] + p1 * DNr[i][0];
                    theItems[3] = theItems[3] + p2 * DNr[i][0];
                    theItems[6] = theItems[6] + p3 * DNr[i][0];

                    theItems[1] = theItems[1] + p1 * DNr[i][1];
                    theItems[4] = theItems[4] + p2 * DNr[i][1];
                    theItems[7] = theItems[7] + p3 * DNr[i][1];

                    theItems[2] = theItems[2] + p4 * nodalTransformationMatrices[i].T[6];
                    theItems[5] = theItems[5] + p4 * nodalTransformationMatrices[i].T[7];
                    theItems[8] = theItems[8] + p4 * nodalTransformationMatrices[i].T[8];
                }
                return new Jacobi(theItems);
            }
            // The count of derivative entries is passed as the parameter name and the node count
            // goes into the message.
            throw new ArgumentOutOfRangeException(
                DNr.Count.ToString(CultureInfo.InvariantCulture),
                "BasisFunctions.TheJacobiInAPoint -- number of basis functions and number of nodes do not match -- Number of nodes = " +
                NodeCoordinates.Count.ToString(CultureInfo.InvariantCulture));
        }
    }
}
