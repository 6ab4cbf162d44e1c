using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    /// <summary>
    /// Shell variant of the eight-node quad. Each derivative entry carries N as a third component,
    /// so a three-column Jacobian can be built from the same nodes.
    /// </summary>
    public sealed class BiQuadraticBasisShell : BiQuadraticBasis
    {
        #region Constructors (1) 

        public BiQuadraticBasisShell(CoreDefinitions.SesamFiniteElementType elementType) : base(elementType)
        {
            
        }

        #endregion Constructors 

        #region Methods (1) 

        // Public Methods (1) 

        public override void DNr(out List<double[]> dbasis, Point xi)
        {
            // Permuted with the same _perm as N, which this class inherits unchanged.
            if (_isSesamFiniteElementTypeSet)
            {
                var iDbasis = new List<double[]>
                         {
                             DN1S(xi), DN2S(xi), DN3S(xi), DN4S(xi),
                             DN5S(xi), DN6S(xi), DN7S(xi), DN8S(xi)
                         };


               dbasis = new List<double[]>(8);

                for (var i = 0; i < 8; i++)
                    dbasis.Add(iDbasis[_perm[i]]);
            }
            else
                dbasis = new List<double[]>
                         {
                            DN1S(xi), DN2S(xi), DN3S(xi), DN4S(xi),
                            DN5S(xi), DN6S(xi), DN7S(xi), DN8S(xi)
                         };
        }

        // Private Methods (8) 

        /// <summary>
        /// First quadratic local biquadratic basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of the derivative of the first basis function at point 'x'.</returns>
        private static double[] DN1S(Point x)
        {
            // Returns {dN/dxi, dN/deta, N}. The third slot is a value, not a derivative.
            var dbasis = DN1(x);

            return new[] { dbasis[0], dbasis[1], N1(x) };
        }
        /// <summary>
        /// Second quadratic local biquadratic basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in whlich basis function is wanted.</param>
        /// <returns>Value of the derivative of the second basis function at point 'x'.</returns>
        private static double[] DN2S(Point x)
        {
            var dbasis = DN2(x);

            return new[] { dbasis[0], dbasis[1], N2(x) };
        }
        /// <summary>
        /// Third quadratic local biquadratic basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in whlich basis function is wanted.</param>
        /// <returns>Value of the derivative of the third basis function at point 'x'.</returns>
        private static double[] DN3S(Point x)
        {
            var dbasis = DN3(x);

            return new[] { dbasis[0], dbasis[1], N3(x) };
        }
        /// <summary>
        /// Fourth quadratic local biquadratic basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of the derivative of the fourth basis function at point 'x'.</returns>
        private static double[] DN4S(Point x)
        {
            var dbasis = DN4(x);

            return new[] { dbasis[0], dbasis[1], N4(x) };
        }

        /// <summary>
        /// Fifth quadratic local biquadratic basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of the derivative of the fifth basis function at point 'x'.</returns>
        private static double[] DN5S(Point x)
        {
            var dbasis = DN5(x);

            return new[] { dbasis[0], dbasis[1], N5(x) };
            
        }
        /// <summary>
        /// Sixth quadratic local biquadratic basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of the derivative of the sixth basis function at point 'x'.</returns>
        private static double[] DN6S(Point x)
        {
            var dbasis = DN6(x);

            return new[] { dbasis[0], dbasis[1], N6(x) };
        }
        /// <summary>
        ///  Seventh quadratic local biquadratic basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of the derivative of the seventh basis function at point 'x'.</returns>
        private static double[] DN7S(Point x)
        {
            var dbasis = DN7(x);

            return new[] { dbasis[0], dbasis[1], N7(x) };
        }
        /// <summary>
        ///  Eight(th) quadratic local biquadratic basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of the derivative of the eight basis function at point 'x'.</returns>
        private static double[] DN8S(Point x)
        {
            var dbasis = DN8(x);

            return new[] { dbasis[0], dbasis[1], N8(x) };
        }
        #endregion Methods 
    }
}
