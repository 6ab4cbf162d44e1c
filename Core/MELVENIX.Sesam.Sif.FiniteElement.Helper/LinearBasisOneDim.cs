/*
 * Evaluates the two linear basis functions on [-1, 1] and blends two equal-length nodal arrays
 * component by component. N1 and N2 are public so that HermiteBasisOneDim can reuse them for the
 * components it interpolates linearly.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    public class LinearBasisOneDim : BasisFunctions
    {
        public LinearBasisOneDim(CoreDefinitions.SesamFiniteElementType elementType)
            : base(elementType)
        { }

        #region Implementation of BasisFunctions

        public override void N(out List<double> basis, Point xi)
        {
            basis = new List<double>()
            {
                N1(xi), N2(xi)
            };
        }

        public override void DNr(out List<double[]> dbasis, Point xi)
        {
            dbasis = new List<double[]>()
            {
                DN1(xi), DN2(xi)
            };
        }

        public override double[] EvaluateArrayInUnitDomainPoint(Point xi, double[] nodalValuesAtNode1, double[] nodalValuesAtNode2)
        {
            // Arrays of different lengths fall through to the exception below. Two empty arrays
            // give an empty result.
            if (nodalValuesAtNode1.Length == nodalValuesAtNode2.Length)
            {
                var result = new double[nodalValuesAtNode1.Length];
                // Both basis values are computed once and reused for every component.
                var N1Value = N1(xi);
                var N2Value = N2(xi);
                if (nodalValuesAtNode1.Length == 6)
                {
                    // Unrolls for better performance when calling this for each integration point multiple times
                    result[0] = nodalValuesAtNode1[0] * N1Value + nodalValuesAtNode2[0] * N2Value;
                    result[1] = nodalValuesAtNode1[1] * N1Value + nodalValuesAtNode2[1] * N2Value;
                    result[2] = nodalValuesAtNode1[2] * N1Value + nodalValuesAtNode2[2] * N2Value;
                    result[3] = nodalValuesAtNode1[3] * N1Value + nodalValuesAtNode2[3] * N2Value;
                    result[4] = nodalValuesAtNode1[4] * N1Value + nodalValuesAtNode2[4] * N2Value;
                    result[5] = nodalValuesAtNode1[5] * N1Value + nodalValuesAtNode2[5] * N2Value;
                    return result;
                }
                // Any length other than 6 takes this general loop, which yields the same values as
                // the unrolled branch.
                for (var i = 0; i < nodalValuesAtNode1.Length; i++)
                {
                    result[i] = nodalValuesAtNode1[i] * N1Value + nodalValuesAtNode2[i] * N2Value;
                }
                return result;
            }
            throw new ApplicationException("LinearBasisOneDim.EvaluateArrayInUnitDomainPoint -- Input arrays are not equal in length.");
        }

        #endregion

        /// <summary>
        /// N1 is 1 at xi = -1 and 0 at xi = 1, N2 is the reverse, and the two always sum to 1.
        /// Example: at xi = 0.5, N1 = 0.25 and N2 = 0.75.
        /// </summary>
        public static double N1(Point x)
        {
            return 0.5 * (1 - x.X);
        }

        public static double N2(Point x)
        {
            return 0.5 * (1 + x.X);
        }

        /// <summary>
        /// Both derivatives are constant, so xi is not used.
        /// </summary>
        private static double[] DN1(Point xi)
        {
            return new[] {-0.5};
        }

        private static double[] DN2(Point xi)
        {
            return new[] {0.5};
        }
    }
}
