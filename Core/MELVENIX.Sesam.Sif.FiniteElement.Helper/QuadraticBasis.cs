/*
 * Evaluates the six quadratic basis functions of a triangle in unit coordinates (X, Y) and their
 * gradients. N1 to N3 belong to the corners (1,0), (0,1) and (0,0). N4 to N6 belong to the
 * mid-side points (0.5,0.5), (0,0.5) and (0.5,0). Each function is 1 at its own point and 0 at the
 * other five. The N functions are protected so that QuadraticBasisShell can place their values in
 * its derivative arrays.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    public class QuadraticBasis : BasisFunctions
    {
        public QuadraticBasis(CoreDefinitions.SesamFiniteElementType elementType)
            : base(elementType)
        { }

        #region Implementation of BasisFunctions

        public override void N(out List<double> basis, Point xi)
        {
            basis = new List<double>()
            {
                N1(xi), N2(xi), N3(xi), N4(xi), N5(xi), N6(xi)
            };
        }

        public override void DNr(out List<double[]> dbasis, Point xi)
        {
            dbasis = new List<double[]>()
            {
                DN1(xi), DN2(xi), DN3(xi), DN4(xi), DN5(xi), DN6(xi)
            };
        }

        #endregion

        #region Functions from old C++ code (see Sif.FiniteElement/Elements/Others/Basisn2dim.cpp)

        protected static double N1(Point x)
        {
            return x.X * (2 * x.X - 1);
        }

        protected static double N2(Point x)
        {
            return x.Y * (2 * x.Y - 1);
        }

        /// <summary>
        /// N3 is built on L3 = 1 - X - Y. Example: at (0, 0), L3 = 1 and N3 = 1; at (0.5, 0), L3 =
        /// 0.5 and N3 = 0.
        /// </summary>
        protected static double N3(Point x)
        {
            return (1 - x.X - x.Y) * (2 * (1 - x.X - x.Y) - 1);
        }

        protected static double N4(Point x)
        {
            return 4 * x.X * x.Y;
        }

        protected static double N5(Point x)
        {
            return 4 * x.Y * (1 - x.X - x.Y);
        }

        protected static double N6(Point x)
        {
            return 4 * x.X * (1 - x.X - x.Y);
        }

        private static double[] DN1(Point x)
        {
            return new[] {4 * x.X - 1, 0};
        }

        private static double[] DN2(Point x)
        {
            return new[] {0, 4 * x.Y - 1};
        }

        /// <summary>
        /// Both entries are equal because L3 falls by 1 per unit of X and per unit of Y alike,
        /// giving -(4 L3 - 1) = 4X + 4Y - 3.
        /// </summary>
        private static double[] DN3(Point x)
        {
            return new[] {4 * x.X + 4 * x.Y - 3, 4 * x.X + 4 * x.Y - 3};
        }

        private static double[] DN4(Point x)
        {
            return new[] {4 * x.Y, 4 * x.X};
        }

        private static double[] DN5(Point x)
        {
            return new[] {-4 * x.Y, 4 * (1 - x.X - 2 * x.Y)};
        }

        private static double[] DN6(Point x)
        {
            return new[] {4 * (1 - 2 * x.X - x.Y), -4 * x.X};
        }

        #endregion
    }
}
