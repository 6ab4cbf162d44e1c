using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    /// <summary>
    /// Four-node quadrilateral on [-1,1]^2, with nodes counter-clockwise from (-1,-1). Each N_i is
    /// 1 at its own node and 0 at the others, and the four sum to 1. At (0,0) each is 0.25.
    /// </summary>
    public class BiLinearBasis : BasisFunctions
    {
        #region Constructors (1) 

        public BiLinearBasis(CoreDefinitions.SesamFiniteElementType elementType)
            : base(elementType)
        { }

        #endregion Constructors 

        #region Methods (6) 

        // Public Methods (2) 

        public override void N(out List<double> basis, Point xi)
        {
            // Only x.X and x.Y are used, so the 3D types routed here are treated as a 2D
            // parametric surface.
            basis = new List<double> { N1(xi), N2(xi), N3(xi), N4(xi) };
        }

        public override void DNr(out List<double[]> dbasis, Point xi)
        {
            // Each entry is {dN/dxi, dN/deta}. Only two components are returned, so DG in 3D would
            // read past the end of the array.
            dbasis = new List<double[]> { DN1(xi), DN2(xi), DN3(xi), DN4(xi) };
        }

        #region Linear basis functions 

        /// <summary>
        /// First linear local biLinear basis function.
        /// </summary>
        /// <param name="x">Position vector at point in whlich basis function is wanted.</param>
        /// <returns>Value of first basis function at point 'x'.</returns>
        protected static double N1(Point x)
        {
            return 0.25 * (1 - x.X) * (1 - x.Y);
        }
        /// <summary>
        /// Second linear local biLinear basis function.
        /// </summary>
        /// <param name="x">Position vector at point in whlich basis function is wanted.</param>
        /// <returns>Value of second basis function at point 'x'.</returns>
        protected static double N2(Point x)
        {
            return 0.25 * (1 + x.X) * (1 - x.Y);
        }
        /// <summary>
        /// Third linear local biLinear basis function.
        /// </summary>
        /// <param name="x">Position vector at point in whlich basis function is wanted.</param>
        /// <returns>Value of third basis function at point 'x'.</returns>
        protected static double N3(Point x)
        {
            return 0.25 * (1 + x.X) * (1 + x.Y);
        }
        /// <summary>
        /// Fourth linear local biLinear basis function.
        /// </summary>
        /// <param name="x">Position vector at point in whlich basis function is wanted.</param>
        /// <returns>Value of fourth basis function at point 'x'.</returns>
        protected static double N4(Point x)
        {
            return 0.25 * (1 - x.X) * (1 + x.Y);
        }

        /// <summary>
        /// First linear local biLinear basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of the derivative of the first basis function at point 'x'.</returns>
        protected static double[] DN1(Point x)
        {
            // dN_1/dx_1, dN_1/dx_2,...
            return new double[] { 0.25 * (x.Y - 1), 0.25 * (x.X - 1) };
        }
        /// <summary>
        /// Second linear local biLinear basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of the derivative of the second basis function at point 'x'.</returns>
        protected static double[] DN2(Point x)
        {
            // dN_2/dx_1, dN_2/dx_2,...
            return new double[] { 0.25 * (1 - x.Y), -0.25 * (1 + x.X) };
        }
        /// <summary>
        /// Third linear local biLinear basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in whlich basis function is wanted.</param>
        /// <returns>Value of the derivative of the third basis function at point 'x'.</returns>
        protected static double[] DN3(Point x)
        {
            // dN_3/dx_1, dN_3/dx_2,...
            return new double[] { 0.25 * (1 + x.Y), 0.25 * (1 + x.X) };
        }
        /// <summary>
        /// Fourth linear local biLinear basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of the derivative of the fourth basis function at point 'x'.</returns>
        protected static double[] DN4(Point x)
        {
            // dN_4/dx_1, dN_4/dx_2,...
            return new double[] { -0.25 * (1 + x.Y), 0.25 * (1 - x.X) };
        }
        #endregion Linear basis functions 

        #endregion Methods 
    }
}
