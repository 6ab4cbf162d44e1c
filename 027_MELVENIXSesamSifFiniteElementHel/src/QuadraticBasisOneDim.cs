/*
 * Evaluates three quadratic functions on the interval from -1 to 1, with nodes at -1, 0 and 1, and
 * their derivatives along X. N and DNr return their entries in node order for the base-class
 * routines.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    using MELVENIX.Sesam.SifApi.Core;
    public class QuadraticBasisOneDim : BasisFunctions
    {
        public QuadraticBasisOneDim(CoreDefinitions.SesamFiniteElementType elementType)
            : base(elementType)
        { }

        public override void N(out List<double> basis, Point x)
        {
            // Example at X = 0.5: N1 = -0.125, N2 = 0.75 and N3 = 0.375, which add to 1, as they
            // do at every X.
            basis = new List<double> { N1(x), N2(x), N3(x) };
        }

        public override void DNr(out List<double[]> dbasis, Point x)
        {
            dbasis = new List<double[]> { DN1(x), DN2(x), DN3(x) };
        }
        #region private methods

        private static double N1(Point x)
        {
            return (x.X*x.X-x.X)/2;
        }

        private static double N2(Point x)
        {
            return 1-x.X*x.X;
        }

        private static double N3(Point x)
        {
            return (x.X*x.X+x.X)/2;
        }

        /// <summary>
        /// Each array holds a single entry because only X varies; DG reads index 0 for
        /// one-dimensional elements.
        /// </summary>
        private static double[] DN1(Point x)
        {
            return new[]{x.X-0.5 };//dN_1/dx_1, dN_1/dx_2, dN_1/dx_3
        }

        private static double[] DN2(Point x)
        {
            return new[] { -2 * x.X };//dN_2/dx_1, dN_2/dx_2,...
        }

        private static double[] DN3(Point x)
        {
            return new[] { x.X + 0.5 };//dN_3/dx_1, dN_3/dx_2, dN_3/dx_3,...
        }
        #endregion
    }
}
