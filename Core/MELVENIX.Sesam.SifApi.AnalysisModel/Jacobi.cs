/*
 * Immutable 3x3 Jacobian stored as a flat array of nine entries, with its determinant and inverse
 * computed once in the constructor. DetJ must be assigned before Ji, because ComputeTheInverse
 * scales every entry by 1/DetJ.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public readonly struct Jacobi
    {
        /// <summary>
        /// The array is kept by reference, so later changes to it show in J but not in DetJ or Ji.
        /// It needs at least nine entries, or indexing throws.
        /// </summary>
        public Jacobi(double[] j)
        {
            J = j;
            DetJ = ComputeTheDeterminant(j);
            Ji = ComputeTheInverse(j, DetJ);
        }

        public double[] J { get; }
        public double[] Ji { get; }
        public double DetJ { get; }

        /// <summary>
        /// Builds the inverse as the adjugate times 1/detJ: each entry is a 2x2 cofactor taken in
        /// transposed position, keeping the input's index layout. Example: the diagonal 2, 3, 4
        /// gives 12/24 = 0.5, 8/24 = 1/3 and 6/24 = 0.25 on the diagonal.
        /// </summary>
        private static double[] ComputeTheInverse(IReadOnlyList<double> j, double detJ)
        {
            // A zero determinant gives an infinite factor, so the entries come out infinite or NaN
            // instead of throwing.
            var inverseOfTheDeterminant = 1.0 / detJ;
            return 
            [
                inverseOfTheDeterminant * (j[4] * j[8] - j[7] * j[5]),
                inverseOfTheDeterminant * (j[7] * j[2] - j[1] * j[8]),
                inverseOfTheDeterminant * (j[1] * j[5] - j[4] * j[2]),
                inverseOfTheDeterminant * (j[6] * j[5] - j[3] * j[8]),
                inverseOfTheDeterminant * (j[0] * j[8] - j[6] * j[2]),
                inverseOfTheDeterminant * (j[3] * j[2] - j[0] * j[5]),
                inverseOfTheDeterminant * (j[3] * j[7] - j[6] * j[4]),
                inverseOfTheDeterminant * (j[6] * j[1] - j[0] * j[7]),
                inverseOfTheDeterminant * (j[0] * j[4] - j[3] * j[1])
            ];
        }

        /// <summary>
        /// Cofactor expansion over entries 0, 3 and 6 with the same minors the inverse uses. For
        /// the diagonal 2, 3, 4 it gives 2*(3*4 - 0) = 24.
        /// </summary>
        private static double ComputeTheDeterminant(IReadOnlyList<double> j)
        {
            return (j[0] * (j[4] * j[8] - j[7] * j[5]) + j[3] * (j[7] * j[2] - j[1] * j[8]) + j[6] * (j[1] * j[5] - j[4] * j[2]));
        }
    }
}
