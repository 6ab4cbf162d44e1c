/*
 * Matrix helpers working on flat column-major arrays with Math.NET. They build a transfer matrix
 * from two square matrices, apply one to a block of stress columns, and supply a fixed matrix or
 * an identity matrix.
 */
using System;
using Extrap = MathNet.Numerics.LinearAlgebra.Double;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    public static class Extrapolation
    {
        /// <summary>
        /// Tex must hold n·n values and Stress n·nCol values, both column-major. The product is
        /// n×nCol: for example, n = 4 and nCol = 6 give 24 values, returned in column-major order.
        /// </summary>
        public static double[] TexTimesStress(int n, int nCol, double[] Tex, double[] Stress)
        {
            var tex = Extrap.DenseMatrix.OfColumnMajor(n, n, Tex);
            var stress = Extrap.DenseMatrix.OfColumnMajor(n, nCol, Stress);
            var result = tex.Multiply(stress);

            return result.AsColumnMajorArray();
        }

        public static double[] Tex(int n, double[] As, double[] An)
        {
            var A0 = Extrap.DenseMatrix.OfColumnMajor(n, n, As);
            var A1 = Extrap.DenseMatrix.OfColumnMajor(n, n, An);
            // Returns An·As⁻¹, so As must be invertible. The result T satisfies T·As = An.
            var Atex = A1.Multiply(A0.Inverse());

            return Atex.AsColumnMajorArray();
        }

        public static double[] NodTex()
        {
            // A symmetric 4×4 matrix whose rows each sum to 1 up to rounding, so equal values at
            // all four points pass through unchanged.
            return new[]  { 1.9270509831246843, -0.30901699437489477, -0.30901699437489477, -0.30901699437489477,
                            -0.30901699437489477, 1.9270509831246843, -0.30901699437489477, -0.30901699437489477,
                            -0.30901699437489477, -0.30901699437489477, 1.9270509831246843, -0.30901699437489477,
                            -0.30901699437489477, -0.30901699437489477, -0.30901699437489477, 1.9270509831246843};
        }
        public static double[] TexIdentity(int n)
        {
            // Returns the identity for n = 2, 3 or 4, where column-major and row-major layouts
            // coincide. Any other n throws.
            switch (n)
            {
                case 2:
                    return new[] {1.0, 0.0, 0.0, 1.0};
                case 3:
                    return new[] { 1.0, 0.0, 0.0, 
                                   0.0, 1.0, 0.0, 
                                   0.0, 0.0, 1.0};
                case 4:
                    return new[] { 1.0, 0.0, 0.0, 0.0,
                                   0.0, 1.0, 0.0, 0.0,
                                   0.0, 0.0, 1.0, 0.0,
                                   0.0, 0.0, 0.0, 1.0};
                default:
                    throw new ArgumentOutOfRangeException(n.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        "Extrapolation.TexIdentity -- Order of identity matrix is not 3 or 4 -- it is n = " + n.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        } 
    }
}
