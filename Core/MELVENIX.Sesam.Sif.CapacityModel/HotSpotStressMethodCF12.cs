/*
 * Validates that the normal and shear stress ranges are non-negative, then takes the effective
 * stress range from HotSpotStressMethodS4341.Equation4311AndF124, fixed at construction.
 */
using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public class HotSpotStressMethodCF12 : IHotSpotStress
    {
        public HotSpotStressMethodCF12(double gamma,
                                       double sigmaNormalRange,
                                       double tauParallelRange)
        {
            // Both negative values are gathered so a single exception names each one.
            var negativeComponents = new List<string>(capacity: 2);

            if (sigmaNormalRange < 0.0)
            {
                negativeComponents.Add($"{nameof(sigmaNormalRange)} = {sigmaNormalRange}");
            }

            if (tauParallelRange < 0.0)
            {
                negativeComponents.Add($"{nameof(tauParallelRange)} = {tauParallelRange}");
            }

            if (negativeComponents.Count > 0)
            {
                // The first argument is the parameter name, set to the joined list of negative
                // components.
                throw new ArgumentOutOfRangeException(
                    string.Join(", ", negativeComponents),
                    $"{nameof(HotSpotStressMethodCF12)} -- " +
                    $"Stress ranges must be non-negative. " +
                    $"Negative: {string.Join("; ", negativeComponents)}.");
            }

            // No parallel normal range is taken here; only gamma, the normal range and the shear
            // range reach the shared equation.
            EffectiveStressRange = HotSpotStressMethodS4341.Equation4311AndF124(gamma,
                                                                                sigmaNormalRange,
                                                                                tauParallelRange);
        }

        public double EffectiveStressRange { get; }
    }
}
