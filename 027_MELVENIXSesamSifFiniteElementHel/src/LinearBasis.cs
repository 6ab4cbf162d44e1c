/*
 * Evaluates the four linear functions of a tetrahedron in barycentric form, together with their
 * constant gradients. N and DNr feed the shared base-class routines that map points and build
 * Jacobians.
 */
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    public class LinearBasis : BasisFunctions
    {
        public LinearBasis(CoreDefinitions.SesamFiniteElementType elementType)
            : base(elementType)
        { }

        public override void N(out List<double> basis, Point xi)
        {
            // The entries sum to 1 at any point; for example, xi = (0.2, 0.3, 0) gives 0.5, 0.2,
            // 0.3 and 0.
            basis = new List<double>()
            {
                1.0 - xi.X - xi.Y - xi.Z,
                xi.X,
                xi.Y,
                xi.Z
            };
        }

        public override void DNr(out List<double[]> dbasis, Point xi)
        {
            dbasis = new List<double[]>()
            {
                new double[] { -1.0, -1.0, -1.0},
                new double[] {  1.0 , 0.0, 0.0},
                new double[] {  0.0 , 1.0, 0.0},
                new double[] {  0.0 , 0.0, 1.0}
            };
        }
    }
}
