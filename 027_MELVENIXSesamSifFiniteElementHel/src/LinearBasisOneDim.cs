using System.Collections.Generic;
namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    using MELVENIX.Sesam.SifApi.Core;

    public partial class LinearBasisOneDim : BasisFunctions
    {
        /// <summary>
        /// Two-node linear 1D basis on [-1,1]. The derivatives are constant, so DG gives half the X
        /// length of the element.
        /// </summary>
        public LinearBasisOneDim(CoreDefinitions.SesamFiniteElementType elementType)
            : base(elementType)
        { }
        /// <summary>
        /// Local linear basis functions. Function value -- N.
        /// </summary>
        /// <param name="x">
        /// 'x.X', Position vector holding values of independent variables, in which basis functions are wanted.
        /// Example:
        /// - Beam type element.
        /// At a given point 'x.X', in the region of -1 & 1, 
        /// the solution variable, e.g., dispalcement field, is approximated by a first order polynomial function, 
        /// where the unknowns can be determined from solution of the linear system of equation.
        /// </param>
        /// <returns>
        /// 'basis' - Functions values(N1,N2) of the linear basis functions in a vector. The value of the functions
        /// are calculated from independent variables of point 'x'.
        /// Example (continued):
        /// - Beam type element.
        /// </returns>
        public override void N(out List<double> basis, Point x)
        {
            basis = new List<double> { N1(x), N2(x) };
        }

        /// <summary>
        /// Local linear basis functions. Derivative values with respct to xi -- dN/dxi.
        /// </summary>
        /// <param name="basisDerivedWithRespctToIsoparametricCoordinates">
        /// 'basisDerivedWithRespctToIsoparametricCoordinates' - First order derivatives (dN1/dxi,dN2/dxi) of the linear basis
        /// functions in a vector with respect to independent isoparametric variables 'xi'.
        /// Example (continued from above):
        /// - Beam type element.
        /// Assuming '_shapeFunction_1' and '_shapeFunction_2' calculate the derivatives with respect to 
        /// 'xi.X':
        ///     1) basisDerivedWithRespctToIsoparametricCoordinates[0][0] = dN1/dxi.X
        ///     2) basisDerivedWithRespctToIsoparametricCoordinates[1][0] = dN2/dxi.X
        /// </param>
        /// <param name="isoparametricCoordinates">
        /// 'isoparametricCoordinates' - Position vector holding values of isoparametric independent variables, in which
        /// basis functions are derived with respect to.
        /// Example (continued from above):
        /// - Beam type element. 
        /// 'xi.X' is the only non-zero isoparametric independent variable.
        /// </param>
        public override void DNr(out List<double[]> basisDerivedWithRespctToIsoparametricCoordinates,
            Point isoparametricCoordinates)
        {
            basisDerivedWithRespctToIsoparametricCoordinates = new List<double[]> { DN1(isoparametricCoordinates), DN2(isoparametricCoordinates) };
        }

        #region private methods

        private static double[] DN1(Point x)
        {
            // The slope of the node-1 function is -0.5 everywhere, since the function falls from 1
            // to 0 over a length of 2.
            return new[] { -0.5 };//dN_1/dx_1, dN_1/dx_2,
        }

        private static double[] DN2(Point x)
        {
            return new[] { 0.5 };//dN_2/dx_1, dN_2/dx_2,...
        }
        #endregion
    }
}
