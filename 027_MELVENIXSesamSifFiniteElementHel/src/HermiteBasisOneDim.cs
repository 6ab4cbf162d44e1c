using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    using MELVENIX.Sesam.SifApi.Core;

    /// <summary>
    /// Cubic Hermite 1D basis on xi in [-1,1]. N1 and N3 weight the end values, and N2 and N4
    /// weight the end slopes with respect to xi.
    /// </summary>
    public class HermiteBasisOneDim : BasisFunctions
    {
        public HermiteBasisOneDim(CoreDefinitions.SesamFiniteElementType elementType)
            : base(elementType)
        { }

        /// <summary>
        /// Local hermite basis functions. Function value -- N.
        /// </summary>
        /// <param name="x">
        /// 'x.X', Position vector holding values of independent variables, in which basis functions are wanted.
        /// Example:
        /// - Beam type element.
        /// At a given point 'x.X', in the region of -1 & 1, 
        /// the solution variable, e.g., dispalcement field, is approximated by a third order polynomial function, 
        /// where the unknowns can be determined from solution of the linear system of equation.
        /// </param>
        /// <returns>
        /// 'basis' - Functions values(N1,N2,N3,N4) of the Hermite basis functions in a vector. The value of the functions
        /// are calculated from independent variables of point 'x'.
        /// Example (continued):
        /// - Beam type element.
        /// </returns>
        public override void N(out List<double> basis, Point x)
        {
            basis = new List<double> { N1(x), N2(x), N3(x), N4(x) };
        }

        /// <summary>
        /// Local hermite basis functions. Derivative values with respct to xi -- dN/dxi.
        /// </summary>
        /// <param name="basisDerivedWithRespctToIsoparametricCoordinates">
        /// 'basisDerivedWithRespctToIsoparametricCoordinates' - First order derivatives (dN1/dxi,dN2/dxi,dN3/dxi,dN4/dxi) of the Hermite basis
        /// functions in a vector with respect to independent isoparametric variables 'xi'.
        /// Example (continued from above):
        /// - Beam type element.
        /// Assuming '_shapeFunction_1' and '_shapeFunction_2' and '_shapeFunction_3' and '_shapeFunction_4' calculate the derivatives
        /// with respect to 'xi.X':
        ///     1) basisDerivedWithRespctToIsoparametricCoordinates[0][0] = dN1/dxi.X
        ///     2) basisDerivedWithRespctToIsoparametricCoordinates[1][0] = dN2/dxi.X
        ///     3) basisDerivedWithRespctToIsoparametricCoordinates[2][0] = dN3/dxi.X
        ///     4) basisDerivedWithRespctToIsoparametricCoordinates[3][0] = dN4/dxi.X
        /// </param>
        /// <param name="xi">
        /// 'isoparametricCoordinates' - Position vector holding values of isoparametric independent variables, in which
        /// basis functions are derived with respect to.
        /// Example (continued from above):
        /// - Beam type element.
        /// 'iso.X' is the only non-zero isoparametric independent variable.
        /// </param>
        public override void DNr(out List<double[]> basisDerivedWithRespctToIsoparametricCoordinates, Point xi)
        {
            basisDerivedWithRespctToIsoparametricCoordinates = new List<double[]> { DN1(xi), DN2(xi), DN3(xi), DN4(xi) };
        }
        #region Hermite basis functions

        // Hermite basis functions, (n = nth function )
        // s = (xi+1.0)/l
        // N_1 = (2s-3)*s^2 + 1.0
        // N_2 = ((s-2.0)*s+1.0)*s*l
        // N_3 = (-2.0*s+3)*s^2
        // N_4 = (s-1.0)*s^2*l

        /// <summary>
        /// First local hermite basis function.
        /// </summary>
        /// <param name="x">Position vector at point in whlich basis function is wanted.</param>
        /// <returns>Value of first basis function at point 'x'.</returns>
        private static double N1(Point x)
        {
            // N1 = 0.25(2 - 3xi + xi^3). That is 1 at xi = -1, 0 at xi = 1, and 0.5 at xi = 0.
            return (0.25 * (2 - 3 * x.X + x.X * (x.X * x.X)));
        }
        /// <summary>
        /// Second local hermite basis function.
        /// </summary>
        /// <param name="x">Position vector at point in whlich basis function is wanted.</param>
        /// <returns>Value of second basis function at point 'x'.</returns>
        private static double N2(Point x)
        {
            // N2 is 0 at both ends and has unit xi-slope at xi = -1. At the centre it is 0.25.
            return 0.25 * (1 - x.X - x.X * x.X + x.X * (x.X * x.X));
        }
        /// <summary>
        /// Third local hermite basis function.
        /// </summary>
        /// <param name="x">Position vector at point in whlich basis function is wanted.</param>
        /// <returns>Value of third basis function at point 'x'.</returns>
        private static double N3(Point x)
        {
            // N3 = 1 - N1, so N1 + N3 = 1 everywhere and a rigid translation is reproduced.
            return 0.25 * (2 + 3 * x.X - x.X * (x.X * x.X));
        }
        /// <summary>
        /// Fourth local hermite basis function.
        /// </summary>
        /// <param name="x">Position vector at point in whlich basis function is wanted.</param>
        /// <returns>Value of fourth basis function at point 'x'.</returns>
        private static double N4(Point x)
        {
            return 0.25 * (-1 - x.X + x.X * x.X + x.X * (x.X * x.X));
        }

        /// <summary>
        /// First local hermite basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in whlich basis function is wanted.</param>
        /// <returns>Value of the derivative of the first basis function at point 'x'.</returns>
        private static double[] DN1(Point x)
        {
            // At xi = 0 this is -0.75. At both ends it is 0, so the end slopes come only from N2
            // and N4.
            return new[] {0.25*(-3 + 3 * (x.X*x.X)) };// dN_1/dx_1, dN_1/dx_2, dN_1/dx_3,...
        }

        /// <summary>
        /// Second local hermite basis function.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of the derivative of the second basis function at point 'x'.</returns>
        private static double[] DN2(Point x)
        {
            return new[] { 0.25 * (-1 - 2 * x.X + 3 * (x.X * x.X)) };// dN_2/dx_1, dN_2/dx_2, dN_2/dx_3,...
        }

        /// <summary>
        /// Third local hermite basis function.
        /// </summary>
        /// <param name="x">Position vector at point in whlich basis function is wanted.</param>
        /// <returns>Value of the derivative of the third basis function at point 'x'.</returns>
        private static double[] DN3(Point x)
        {
            return new[] { 0.25 * (3 - 3 * (x.X * x.X)) };// dN_3/dx_1, dN_3/dx_2, dN_3/dx_3,...
        }

        /// <summary>
        /// Fourth local hermite basis function.
        /// </summary>
        /// <param name="x">Position vector at point in whlich basis function is wanted.</param>
        /// <returns>Value of the derivative of the fourth basis function at point 'x'.</returns>
        private static double[] DN4(Point x)
        {
            return new[] { 0.25 * (-1 + 2 * x.X + 3 * (x.X * x.X)) };// dN_4/dx_1, dN_4/dx_2, dN_4/dx_3,...
        }
        #endregion Hermite basis functions
    }
}
