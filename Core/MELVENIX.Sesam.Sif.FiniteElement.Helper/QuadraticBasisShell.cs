/*
 * Reuses the six quadratic triangle basis functions, but DNr returns three entries per function.
 * These are the X and Y derivatives, as in QuadraticBasis, followed by the function value itself.
 * N is inherited unchanged.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    public class QuadraticBasisShell : QuadraticBasis
    {
        public QuadraticBasisShell(CoreDefinitions.SesamFiniteElementType elementType)
            : base(elementType)
        { }

        #region Overrides of QuadraticBasis

        public override void DNr(out List<double[]> dbasis, Point xi)
        {
            dbasis = new List<double[]>()
            {
                DN1S(xi), DN2S(xi), DN3S(xi), DN4S(xi), DN5S(xi), DN6S(xi)
            };
        }

        #endregion

        /// <summary>
        /// The third entry is N1 at the same point, so one list carries both gradients and values.
        /// At (1, 0) this returns [3, 0, 1].
        /// </summary>
        private static double[] DN1S(Point x)
        {
            return new[] {4 * x.X - 1, 0, N1(x)};
        }

        private static double[] DN2S(Point x)
        {
            return new[] {0, 4 * x.Y - 1, N2(x)};
        }

        private static double[] DN3S(Point x)
        {
            return new[] {4 * x.X + 4 * x.Y - 3, 4 * x.X + 4 * x.Y - 3, N3(x)};
        }

        private static double[] DN4S(Point x)
        {
            return new[] {4 * x.Y, 4 * x.X, N4(x)};
        }

        private static double[] DN5S(Point x)
        {
            return new[] {-4 * x.Y, 4 * (1 - x.X - 2 * x.Y), N5(x)};
        }

        private static double[] DN6S(Point x)
        {
            return new[] {4 * (1 - 2 * x.X - x.Y), -4 * x.X, N6(x)};
        }
    }
}
