/*
 * Computes an effective stress range from normal, parallel and shear ranges scaled by gamma.
 * Negative ranges are rejected in the constructor, and the result is fixed once construction
 * succeeds.
 */
using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public class HotSpotStressMethodBasicShear : IHotSpotStress
    {
        /// <summary>
        /// Beta0 is zero, so the squared normal-range term never contributes in either branch.
        /// </summary>
        public const double Beta0 = 0.0;
        public const double Beta1 = 1.0;
        public const double Beta2 = 3.0;

        public HotSpotStressMethodBasicShear(double gamma,
                                             double sigmaNormalRange,
                                             double sigmaParallelRange,
                                             double tauParallelRange)
        {
            // Every negative range is collected before throwing, so one exception reports all
            // offending components at once.
            var negativeComponents = new List<string>(capacity: 3);

            if (sigmaNormalRange < 0.0)
            {
                negativeComponents.Add($"{nameof(sigmaNormalRange)} = {sigmaNormalRange}");
            }

            if (sigmaParallelRange < 0.0)
            {
                negativeComponents.Add($"{nameof(sigmaParallelRange)} = {sigmaParallelRange}");
            }

            if (tauParallelRange < 0.0)
            {
                negativeComponents.Add($"{nameof(tauParallelRange)} = {tauParallelRange}");
            }

            if (negativeComponents.Count > 0)
            {
                // The first argument becomes the exception's parameter name and holds the joined
                // list of offending components.
                throw new ArgumentOutOfRangeException(
                    string.Join(", ", negativeComponents),
                    $"{nameof(HotSpotStressMethodBasicShear)} -- " +
                    $"Stress ranges must be non-negative. " +
                    $"Negative: {string.Join("; ", negativeComponents)}.");
            }

            EffectiveStressRange = VonMisesRange(gamma, sigmaNormalRange, sigmaParallelRange, tauParallelRange);
        }

        public double EffectiveStressRange { get; }

        /// <summary>
        /// The parallel-first branch keeps the root argument non-negative because parallel ≥ normal
        /// ≥ 0 after validation. In the other branch, gamma = 1, normal 100, parallel 50 and tau 20
        /// give sqrt(3 × 400) = sqrt(1200) ≈ 34.6.
        /// </summary>
        private static double VonMisesRange(double gamma, double sigmaNormalRange, double sigmaParallelRange, double tauParallelRange)
        {
            // When the parallel range is below the normal range only the shear term contributes. Example:
            // gamma = 1, normal 50, parallel 100, tau 20 gives sqrt(100×50 + 3×400) = sqrt(6200) ≈
            // 78.7.
            if ((sigmaParallelRange >= sigmaNormalRange))
            {
                return gamma * Math.Sqrt(Beta0 * Math.Pow(sigmaNormalRange, 2.0) +
                                         Beta1 * sigmaParallelRange * (sigmaParallelRange - sigmaNormalRange) +
                                         Beta2 * Math.Pow(tauParallelRange, 2.0));
            }
            else
            {
                return gamma * Math.Sqrt(Beta0 * Math.Pow(sigmaNormalRange, 2.0) +
                                         Beta2 * Math.Pow(tauParallelRange, 2.0));
            }
        }
    }
}
