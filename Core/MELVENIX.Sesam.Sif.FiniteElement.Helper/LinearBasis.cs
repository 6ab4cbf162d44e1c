/*
 * Evaluates the three linear basis functions of a triangle in unit coordinates (X, Y) and their
 * constant gradients. The values always sum to 1 and the gradients sum to [0, 0].
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    public class LinearBasis : BasisFunctions
    {
        public LinearBasis(CoreDefinitions.SesamFiniteElementType elementType)
            : base(elementType)
        { }

        #region Implementation of BasisFunctions

        public override void N(out List<double> basis, Point xi)
        {
            basis = new()
            {
                N1(xi), N2(xi), N3(xi)
            };
        }

        /// <summary>
        /// The gradients do not depend on the point, so xi is not used here. Each entry is [d/dX,
        /// d/dY].
        /// </summary>
        public override void DNr(out List<double[]> dbasis, Point xi)
        {
            dbasis = new List<double[]>()
            {
                DN1(), DN2(), DN3()
            };
        }

        #endregion

        private static double N1(Point x)
        {
            return x.X;
        }

        private static double N2(Point x)
        {
            return x.Y;
        }

        /// <summary>
        /// Example: at (0.2, 0.3) this returns 1 - 0.2 - 0.3 = 0.5.
        /// </summary>
        private static double N3(Point x)
        {
            return 1 - N1(x) - N2(x);
        }

        private static double[] DN1()
        {
            return new[] {1.0, 0.0};
        }

        private static double[] DN2()
        {
            return new[] { 0.0, 1.0 };
        }

        private static double[] DN3()
        {
            return new[] { -1.0, -1.0 };
        }
    }
}
