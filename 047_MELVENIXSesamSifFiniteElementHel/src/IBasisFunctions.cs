using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    /// <summary>
    /// Defines the basis-function contract and geometric mapping utilities required by FE transform steps.
    /// </summary>
    public interface IBasisFunctions
    {
        /// <summary>
        /// Gets or sets the target SESAM FE archetype implemented by the concrete basis.
        /// </summary>
        CoreDefinitions.SesamFiniteElementType SesamFiniteElementType { get; set; }

        /// <summary>
        /// Evaluates basis-function values at reference point <paramref name="xi"/>.
        /// </summary>
        /// <param name="basis">Output list of N values, ordered according to element node ordering.</param>
        /// <param name="xi">Reference-domain point.</param>
        void N(out List<double> basis, Point xi);

        /// <summary>
        /// Evaluates basis-function derivatives in global coordinates using directional node coordinates.
        /// </summary>
        /// <param name="dbasis">Output derivative rows, one row per basis function.</param>
        /// <param name="xi">Reference-domain point.</param>
        /// <param name="nodes">Node vectors used to construct the directional evaluation frame.</param>
        void DN(out List<double[]> dbasis, Point xi, List<Point> nodes);

        /// <summary>
        /// Evaluates basis-function derivatives in a local reference direction (one entry per xi direction).
        /// </summary>
        /// <param name="dbasis">Output derivative rows, one row per basis function.</param>
        /// <param name="xi">Reference-domain point.</param>
        void DNr(out List<double[]> dbasis, Point xi);

        /// <summary>
        /// Computes mapped global coordinates at reference point <paramref name="xi"/>.
        /// </summary>
        /// <param name="x">Output global point.</param>
        /// <param name="xi">Reference-domain point.</param>
        /// <param name="node_coor">Node coordinates in the element node ordering.</param>
        void GlobalPoints(out Point x, Point xi, List<Point> node_coor);

        /// <summary>
        /// Builds the geometric Jacobian action matrix used for mapped derivatives.
        /// </summary>
        /// <param name="Dg">Output linearized mapping coefficients.</param>
        /// <param name="dbasis">Reference-domain basis derivatives.</param>
        /// <param name="node_coor">Node coordinates used in the mapping.</param>
        void DG(out double[] Dg, List<double[]> dbasis, List<Point> node_coor);

        /// <summary>
        /// Computes the determinant-like mapping factor from a prepared <c>DG</c> vector.
        /// </summary>
        /// <param name="Dg">Linearized mapping coefficients.</param>
        double detDG(double[] Dg);

        /// <summary>
        /// Computes the mapping-derived reference-to-global area/length scale at the given reference point.
        /// </summary>
        /// <param name="xi">Reference point at which to evaluate mapping derivatives.</param>
        /// <param name="node_coor">Node coordinates in element node ordering.</param>
        double detDG(Point xi, List<Point> node_coor);

        /// <summary>
        /// Computes tangent basis vectors from the mapped global coordinate gradient.
        /// </summary>
        /// <param name="u">Output tangent vector in global coordinates.</param>
        /// <param name="v">Output normal/third tangent vector.</param>
        /// <param name="xi">Reference-domain point.</param>
        /// <param name="node_coor">Node coordinates used in the mapping.</param>
        void TangentVectors(out Point u, out Point v, Point xi, List<Point> node_coor);

        /// <summary>
        /// Computes a unit normal vector used by plate/shell-style objects.
        /// </summary>
        /// <param name="n">Output unit normal.</param>
        /// <param name="normal_dir">Coordinate direction selector (implementation-defined).</param>
        /// <param name="xi">Reference-domain point.</param>
        /// <param name="node_coor">Node coordinates used in the mapping.</param>
        void UnitNormalVector(Point n, int normal_dir, Point xi, List<Point> node_coor);

        /// <summary>
        /// Computes a cross-product-like basis vector scaled by the reference-command span convention.
        /// </summary>
        /// <param name="w">Output vector.</param>
        /// <param name="normal_dir">Coordinate direction selector (implementation-defined).</param>
        /// <param name="xi">Reference-domain point.</param>
        /// <param name="node_coor">Node coordinates used in the mapping.</param>
        void Cross(Point w, int normal_dir, Point xi, List<Point> node_coor);

        /// <summary>
        /// Computes the norm of the tangent-normal cross vector at a reference-domain point.
        /// </summary>
        /// <param name="xi">Reference-domain point.</param>
        /// <param name="node_coor">Node coordinates used in the mapping.</param>
        double normCross(Point xi, List<Point> node_coor);

        /// <summary>
        /// Gets the number of defined basis functions/nodes in this element family.
        /// </summary>
        int NumberOfBasisFunctions { get; }

        /// <summary>
        /// Gets the number of space dimensions for the element geometry.
        /// </summary>
        int NumberOfSpaceDimensions { get; }

        /// <summary>
        /// Gets the number of geometry/nodal points used by this element.
        /// </summary>
        int NumberOfNodes { get; }

        /// <summary>
        /// Evaluates the interpolated scalar value in unit-domain coordinates.
        /// </summary>
        /// <param name="xi">Reference-domain point.</param>
        /// <param name="nodalValues">Nodal values ordered consistently with the basis family.</param>
        double EvaluateInUnitDomainPoint(Point xi, double[] nodalValues);

        /// <summary>
        /// Evaluates interpolated vector (two-endpoint style) values in unit-domain coordinates.
        /// </summary>
        /// <param name="xi">Reference-domain point.</param>
        /// <param name="nodalValuesAtNode1">Value array at node 1 side.</param>
        /// <param name="nodalValuesAtNode2">Value array at node 2 side.</param>
        double[] EvaluateArrayInUnitDomainPoint(Point xi, double[] nodalValuesAtNode1, double[] nodalValuesAtNode2);
    }
}
