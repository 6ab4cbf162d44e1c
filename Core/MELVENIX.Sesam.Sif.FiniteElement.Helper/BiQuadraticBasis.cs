using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    /// <summary>
    /// Eight-node serendipity quadrilateral. Nodes 1 to 4 are corners and nodes 5 to 8 are
    /// mid-sides in natural order. The order is permuted only after SesamFiniteElementType is set
    /// to a quadratic quadrangle type.
    /// </summary>
    public class BiQuadraticBasis : BasisFunctions
    {
        #region Constructors (1) 

        public BiQuadraticBasis(CoreDefinitions.SesamFiniteElementType elementType) 
            : base(elementType)
        {
           
        }

        #endregion Constructors 

        #region Methods (8) 

        // Public Methods (2) 

        public override void N(out List<double> basis, Point xi)
        {
            // The constructor does not set the flag. Until the SesamFiniteElementType setter runs,
            // functions come back in natural order.
            if (_isSesamFiniteElementTypeSet)
            {
                var isoBasis = new List<double>
                        {
                            N1(xi),
                            N2(xi),
                            N3(xi),
                            N4(xi),

                            N5(xi),
                            N6(xi),
                            N7(xi),
                            N8(xi)
                        };

                basis = new List<double>(8);

                // Reported function i is natural function _perm[i], so node lists must follow the
                // permuted order.
                for (var i = 0; i < 8; i++)
                    basis.Add(isoBasis[_perm[i]]);
            }
            else
                basis = new List<double>
                        {
                            N1(xi),
                            N2(xi),
                            N3(xi),
                            N4(xi),

                            N5(xi),
                            N6(xi),
                            N7(xi),
                            N8(xi)
                        };
        }


        public override void DNr(out List<double[]> dbasis, Point xi)
        {
            // Uses the same permutation as N, so values and derivatives stay paired per node.
            if (_isSesamFiniteElementTypeSet)
            {
                var iDbasis = new List<double[]> { DN1(xi), DN2(xi), DN3(xi), DN4(xi),
                                                   DN5(xi), DN6(xi), DN7(xi), DN8(xi) };

                dbasis = new List<double[]>(8);

                for (var i = 0; i < 8; i++)
                    dbasis.Add(iDbasis[_perm[i]]);
            }
            else
                dbasis = new List<double[]> { DN1(xi), DN2(xi), DN3(xi), DN4(xi),
                                              DN5(xi), DN6(xi), DN7(xi), DN8(xi) };
        }

        #region Quadratic basis functions 
        
        /// <summary>
        /// First quadratic local biquadratic basis function.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of first basis function at point 'x'.</returns>
        protected static double N1(Point x)
        {
            // The corner function is 1 at (-1,-1), 0 at the other nodes, and -0.25 at the centre.
            return 0.25 * (1 - x.X) * (1 - x.Y) * (-x.X - x.Y - 1);
        }
        /// <summary>
        /// Second quadratic local biquadratic basis function.
        /// </summary>
        /// <param name="x">Position vector at point in whlich basis function is wanted.</param>
        /// <returns>Value of second basis function at point 'x'.</returns>
        protected static double N2(Point x)
        {
            return 0.25 * (1 + x.X) * (1 - x.Y) * (+x.X - x.Y - 1);
        }
        /// <summary>
        /// Third quadratic local biquadratic basis function.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of third basis function at point 'x'.</returns>
        protected static double N3(Point x)
        {
            return 0.25 * (1 + x.X) * (1 + x.Y) * (+x.X + x.Y - 1);
        }
        /// <summary>
        /// Fourth quadratic local biquadratic basis function.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of fourth basis function at point 'x'.</returns>
        protected static double N4(Point x)
        {
            return 0.25 * (1 - x.X) * (1 + x.Y) * (-x.X + x.Y - 1);
        }

        /// <summary>
        /// Fifth quadratic local biquadratic basis function.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of fifth basis function at point 'x'.</returns>
        protected static double N5(Point x)
        {
            // The mid-side function on the edge eta = -1. It is 1 at (0,-1) and 0.5 at the centre.
            return 0.5 * (1 - x.X * x.X) * (1 - x.Y);
        }
        /// <summary>
        /// Sixth quadratic local biquadratic basis function.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of sixth basis function at point 'x'.</returns>
        protected static double N6(Point x)
        {
            return 0.5 * (1 - x.Y * x.Y) * (1 + x.X);
        }
        /// <summary>
        /// Seventh quadratic local biquadratic basis function.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of seventh basis function at point 'x'.</returns>
        protected static double N7(Point x)
        {
            return 0.5 * (1 - x.X * x.X) * (1 + x.Y);
        }
        /// <summary>
        /// Eight(th) quadratic local biquadratic basis function.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of eight basis function at point 'x'.</returns>
        protected static double N8(Point x)
        {
            return 0.5 * (1 - x.Y * x.Y) * (1 - x.X);
        }

        /// <summary>
        /// First quadratic local biquadratic basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of the derivative of the first basis function at point 'x'.</returns>
        protected static double[] DN1(Point x)
        {
            // Derivative of N1: dN1/dxi = 0.25(1-eta)(2xi+eta). At (-1,-1) that gives -1.5.
            return new[] { -0.25 * (1 - x.Y) * (-2 * x.X - x.Y),
                           -0.25 * (1 - x.X) * (-2 * x.Y - x.X) };
        }
        /// <summary>
        /// Second quadratic local biquadratic basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of the derivative of the second basis function at point 'x'.</returns>
        protected static double[] DN2(Point x)
        {
            return new[] {  0.25 * (1 - x.Y) * (2 * x.X - x.Y),
                           -0.25 * (1 + x.X) * (-2 * x.Y + x.X) };
        }
        /// <summary>
        /// Third quadratic local biquadratic basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in whlich basis function is wanted.</param>
        /// <returns>Value of the derivative of the third basis function at point 'x'.</returns>
        protected static double[] DN3(Point x)
        {
            return new[] {  0.25 * (1 + x.Y) * (2 * x.X + x.Y),
                            0.25 * (1 + x.X) * (2 * x.Y + x.X) };
        }
        /// <summary>
        /// Fourth quadratic local biquadratic basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of the derivative of the fourth basis function at point 'x'.</returns>
        protected static double[] DN4(Point x)
        {
            return new[] { -0.25 * (1 + x.Y) * (-2 * x.X + x.Y),
                            0.25 * (1 - x.X) * ( 2 * x.Y - x.X) };
        }

        /// <summary>
        /// Fifth quadratic local biquadratic basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of the derivative of the fifth basis function at point 'x'.</returns>
        protected static double[] DN5(Point x)
        {
            return new[] {  x.X * (Convert.ToDouble(-1.0) + x.Y),
                            Convert.ToDouble(0.5)*(x.X*x.X - 1.0) };
        }
        /// <summary>
        /// Sixth quadratic local biquadratic basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of the derivative of the sixth basis function at point 'x'.</returns>
        protected static double[] DN6(Point x)
        {
            return new[] {  Convert.ToDouble(0.5)*(1.0 - x.Y*x.Y),
                            x.Y * (-Convert.ToDouble(1.0) - x.X) };
        }
        /// <summary>
        /// Seventh quadratic local biquadratic basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of the derivative of the seventh basis function at point 'x'.</returns>
        protected static double[] DN7(Point x)
        {
            return new[] {  x.X * (-Convert.ToDouble(1.0) - x.Y),
                            Convert.ToDouble(0.5)*(Convert.ToDouble(1.0) - x.X*x.X) };
        }
        /// <summary>
        /// Eight(th) quadratic local biquadratic basis function -- derivative.
        /// </summary>
        /// <param name="x">Position vector at point in which basis function is wanted.</param>
        /// <returns>Value of the derivative of the eight basis function at point 'x'.</returns>
        protected static double[] DN8(Point x)
        {
            return new[] {  Convert.ToDouble(0.5)*(-Convert.ToDouble(1.0) + x.Y*x.Y),
                            x.Y * (x.X - Convert.ToDouble(1.0)) };
        }
        #endregion Quadratic basis functions 

        #endregion Methods 
        }
}
