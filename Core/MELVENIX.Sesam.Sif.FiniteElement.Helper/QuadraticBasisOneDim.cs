/*
 * Evaluates the three quadratic basis functions on [-1, 1], whose points lie at xi = -1, 0 and 1
 * in that order. Their xi-derivatives are also used to form the tangent of a curved line element
 * from its node coordinates.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    public class QuadraticBasisOneDim : BasisFunctions
    {
        public QuadraticBasisOneDim(CoreDefinitions.SesamFiniteElementType elementType)
            : base(elementType)
        { }

        #region Implementation of BasisFunctions

        public override void N(out List<double> basis, Point xi)
        {
            basis = new List<double>()
            {
                N1(xi), N2(xi), N3(xi)
            };
        }

        public override void DNr(out List<double[]> dbasis, Point xi)
        {
            dbasis = new List<double[]>()
            {
                DN1(xi), DN2(xi), DN3(xi)
            };
        }

        public override void TangentVectors(out Point u, out Point v, Point xi, List<Point> node_coor)
        {
            DNr(out var dbasis, xi);

            double x_xi = 0;
            double y_xi = 0;
            double z_xi = 0;
            // node_coor is read in basis order and may hold at most three points, one per dbasis
            // entry. Example: X coordinates 0, 1, 2 at xi = 0 give x_xi = 0*(-0.5) + 1*0 + 2*0.5 =
            // 1.
            for (var n = 0; n < node_coor.Count; n++)
            {
                x_xi += node_coor[n].X * dbasis[n][0];
                y_xi += node_coor[n].Y * dbasis[n][0];
                z_xi += node_coor[n].Z * dbasis[n][0];
            }

            u = new Point(1, x_xi, y_xi, z_xi, Point.PointType.VN);
            // The second tangent is always a zero vector.
            v = new Point(1, 0, 0, 0, Point.PointType.VN);
        }

        #endregion

        #region Functions from old C++ code (see Sif.FiniteElement/Elements/Others/Basisn1dim.cpp)

        private static double N1(Point x)
        {
            return -0.5 * x.X * (1 - x.X);
        }

        private static double N2(Point x)
        {
            return 1.0 - x.X * x.X;
        }

        private static double N3(Point x)
        {
            return 0.5 * x.X * (1.0 + x.X);
        }

        private static double[] DN1(Point xi)
        {
            return new[] {xi.X - 0.5};
        }

        private static double[] DN2(Point xi)
        {
            return new[] {-2.0 * xi.X};
        }

        private static double[] DN3(Point xi)
        {
            return new[] {xi.X + 0.5};
        }

        #endregion
    }
}
