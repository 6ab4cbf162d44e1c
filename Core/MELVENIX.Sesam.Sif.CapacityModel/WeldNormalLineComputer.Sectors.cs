using System;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public partial class WeldNormalLineComputer
    {
        /// <summary>
        /// The 1-based principal axis that governs fatigue across the weld: of the principal
        /// directions (stored back to back, <paramref name="numberOfPrincipalStressDirections"/>
        /// entries each) that lie within <paramref name="angle"/> (radians) of the weld normal
        /// line in the tangent plane, the one with the largest principal stress magnitude (basic
        /// sectors), or the largest magnitude projected onto the weld normal line, σ·cos²θ
        /// (non-uniform sectors). When no direction lies inside the sector, the direction closest
        /// to the weld normal line.
        /// </summary>
        private static int FindMaximalPrincipalStressAxis_Internal(CoreDefinitions.SesamFatigueSectorMethod method,
            double angle,
            double[] transformedWeldNormalLineDirection,
            double[] principalStressDirections,
            int numberOfPrincipalStressDirections,
            double[] principalStresses)
        {
            int n = numberOfPrincipalStressDirections;
            double weldLength = 0.0;
            for (int k = 0; k < n; k++)
                weldLength += transformedWeldNormalLineDirection[k] * transformedWeldNormalLineDirection[k];
            weldLength = Math.Sqrt(weldLength);
            if (weldLength < Tolerance)
                throw new ApplicationException("WeldNormalLineComputer.FindMaximalPrincipalStressAxis - The weld normal line has no direction in the tangent plane.");

            double cosLimit = Math.Cos(angle);
            int bestAxis = 0, closestAxis = 1;
            double bestValue = -1.0, closestCos = -1.0;
            for (int i = 0; i < n; i++)
            {
                double dot = 0.0, length = 0.0;
                for (int k = 0; k < n; k++)
                {
                    double d = principalStressDirections[i * n + k];
                    dot += d * transformedWeldNormalLineDirection[k];
                    length += d * d;
                }
                if (length <= 0.0)
                    continue;
                double cos = Math.Abs(dot) / (Math.Sqrt(length) * weldLength);
                if (cos > closestCos)
                {
                    closestCos = cos;
                    closestAxis = i + 1;
                }
                if (cos < cosLimit - Tolerance)
                    continue;
                double value = Math.Abs(principalStresses[i]);
                if (method == CoreDefinitions.SesamFatigueSectorMethod.SESAM_FATIGUE_NON_UNIFORM_SECTORS)
                    value *= cos * cos;
                if (value > bestValue)
                {
                    bestValue = value;
                    bestAxis = i + 1;
                }
            }
            return bestAxis > 0 ? bestAxis : closestAxis;
        }
    }
}
