/*
 * Evaluates one-dimensional cubic Hermite basis functions and their xi-derivatives on [-1, 1], and
 * uses them to interpolate six-component nodal arrays between the two ends of a beam. Components 0
 * and 3 are blended linearly through LinearBasisOneDim. Components 1 and 2 are blended cubically,
 * with components 5 and 4 acting as end slopes. Components 4 and 5 are then rebuilt from the
 * xi-derivatives of those cubic fields.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    public class HermiteBasisOneDim : BasisFunctions
    {
        public HermiteBasisOneDim(CoreDefinitions.SesamFiniteElementType elementType)
            : base(elementType)
        { }

        #region Implementation of BasisFunctions

        /// <summary>
        /// The order is node-1 value, node-1 slope, node-2 value, node-2 slope, so at xi = -1 the
        /// list is 1, 0, 0, 0 and at xi = 1 it is 0, 0, 1, 0.
        /// </summary>
        public override void N(out List<double> basis, Point xi)
        {
            basis = new List<double>()
            {
                N1(xi), N2(xi), N3(xi), N4(xi)
            };
        }

        public override void DNr(out List<double[]> dbasis, Point xi)
        {
            dbasis = new List<double[]>()
            {
                DN1(xi), DN2(xi), DN3(xi), DN4(xi)
            };
        }

        public override double[] EvaluateArrayInUnitDomainPoint(Point xi, double[] nodalValuesAtNode1, double[] nodalValuesAtNode2)
        {
            // Any other array length on either node throws instead of interpolating.
            if (nodalValuesAtNode1.Length == 6 && nodalValuesAtNode2.Length == 6)
            {
                var result = new double[]
                {
                    nodalValuesAtNode1[0] * LinearBasisOneDim.N1(xi) + nodalValuesAtNode2[0] * LinearBasisOneDim.N2(xi), 0,0,
                    nodalValuesAtNode1[3] * LinearBasisOneDim.N1(xi) + nodalValuesAtNode2[3] * LinearBasisOneDim.N2(xi), 0,0
                };
                // Component 5 enters with a minus sign, so at xi = -1 this gives result[1] =
                // nodalValuesAtNode1[1] and a slope d(result[1])/dxi of -nodalValuesAtNode1[5].
                result[1] = nodalValuesAtNode1[1] * N1(xi) - nodalValuesAtNode1[5] * N2(xi) + nodalValuesAtNode2[1] * N3(xi) - nodalValuesAtNode2[5] * N4(xi);
                result[2] = nodalValuesAtNode1[2] * N1(xi) - nodalValuesAtNode1[4] * N2(xi) + nodalValuesAtNode2[2] * N3(xi) - nodalValuesAtNode2[4] * N4(xi);
                // The rotation components are the negated derivatives of the Hermite displacement
                // fields above, using DN1 to DN4, not linear interpolation.
                result[4] = -(nodalValuesAtNode1[2] * DN1(xi)[0] + nodalValuesAtNode2[2] * DN3(xi)[0]) + nodalValuesAtNode1[4] * DN2(xi)[0] + nodalValuesAtNode2[4] * DN4(xi)[0];
                result[5] = -(nodalValuesAtNode1[1] * DN1(xi)[0] + nodalValuesAtNode2[1] * DN3(xi)[0]) + nodalValuesAtNode1[5] * DN2(xi)[0] + nodalValuesAtNode2[5] * DN4(xi)[0];
                // Because of that sign, result[5] at xi = -1 reduces to nodalValuesAtNode1[5],
                // since DN2 is 1 there and DN1, DN3 and DN4 are 0. The end rotations are therefore
                // reproduced exactly.
                return result;
            }
            else
            {
                throw new ApplicationException("HermiteBasisOneDim.EvaluateArrayInUnitDomainPoint -- For 6 dof beams only.");
            }
        }

        #endregion

        private static double N1(Point xi)
        {
            return 0.25 * (2 - 3 * xi.X + Math.Pow(xi.X, 3.0));
        }

        private static double N2(Point xi)
        {
            return 0.25 * (1 - xi.X - Math.Pow(xi.X, 2.0) + Math.Pow(xi.X, 3.0));
        }

        private static double N3(Point xi)
        {
            return 0.25 * (2 + 3 * xi.X - Math.Pow(xi.X, 3.0));
        }

        private static double N4(Point xi)
        {
            return 0.25 * (-1 - xi.X + Math.Pow(xi.X, 2.0) + Math.Pow(xi.X, 3.0));
        }

        private static double[] DN1(Point xi)
        {
            return new[] {0.75 * (-1 + Math.Pow(xi.X, 2.0))};
        }

        private static double[] DN2(Point xi)
        {
            return new[] {0.25 * (-1 - 2 * xi.X + 3 * Math.Pow(xi.X, 2.0))};
        }

        private static double[] DN3(Point xi)
        {
            return new[] {0.75 * (1 - Math.Pow(xi.X, 2.0))};
        }

        private static double[] DN4(Point xi)
        {
            return new[] {0.25 * (-1 + 2 * xi.X + 3 * Math.Pow(xi.X, 2.0))};
        }
    }
}
