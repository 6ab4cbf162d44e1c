/*
 * Declares a per-element-type contract keyed by a settable SesamFiniteElementType. Computed
 * results such as basis values, derivative arrays, global points, the Dg array and tangent vectors
 * come back through out parameters. Determinants, norms and evaluations are returned directly.
 */
using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper {
    public interface IBasisFunctions {

        MELVENIX.Sesam.SifApi.Core.CoreDefinitions.SesamFiniteElementType SesamFiniteElementType { get; set; }
        void N(out List<Double> basis, Point xi);
        void DN(out List<Double[]> dbasis, Point xi, List<Point> nodes);
        void DNr(out List<Double[]> dbasis, Point xi);
        void GlobalPoints(out Point x, Point xi, List<Point> node_coor);
        /// <summary>
        /// Takes derivatives in the same List&lt;Double[]&gt; shape that DN and DNr produce, so
        /// their output can be passed straight in.
        /// </summary>
        void DG(out Double[] Dg, List<Double[]> dbasis, List<Point> node_coor);
        /// <summary>
        /// Either overload works: a precomputed Dg array, or a point plus node coordinates.
        /// </summary>
        double detDG(double[] Dg);
        double detDG(Point xi, List<Point> node_coor);

        void TangentVectors(out Point u, out Point v,
                            Point xi, List<Point> node_coor);
        void UnitNormalVector(Point n, int normal_dir, Point xi, List<Point> node_coor);
        void Cross(Point w, int normal_dir, Point xi, List<Point> node_coor);
        double normCross(Point xi, List<Point> node_coor);

        /// <summary>
        /// These counts are read-only, unlike SesamFiniteElementType.
        /// </summary>
        int NumberOfBasisFunctions { get;}
        int NumberOfSpaceDimensions { get;}
        int NumberOfNodes { get; }

        double EvaluateInUnitDomainPoint(Point xi, double[] nodalValues);
        double[] EvaluateArrayInUnitDomainPoint(Point xi, double[] nodalValuesAtNode1, double[] nodalValuesAtNode2);
    }
}
