/*
 * Computes one effective hot-spot stress range at construction and exposes it through
 * EffectiveStressRange. The constructor rejects negative ranges, stores the method and fixes gamma
 * at 1.0, then evaluates the combined equation. Method A returns that base value, and any other
 * method scales it by GammaMethodB.
 */
using System.Diagnostics.CodeAnalysis;
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Provides S4341-specific stress range computation.
    /// </summary>
    public class HotSpotStressMethodS4341
        : IHotSpotStress
    {
        /// <summary>
        /// The default value for <c>gamma</c> ly for Method B.
        /// </summary>
        public const double GammaMethodB = 1.12;
        // The default value for <c>beta</c>.
        public const double Beta = 0.81;

        /// <summary>
        /// Must be assigned before ComputeEffectiveStressRange runs, because the choice between A
        /// and B reads it.
        /// </summary>
        SesamFatigueHotSpotEffectiveStressMethodS4341 _method;
        double _gamma;

        public HotSpotStressMethodS4341(SesamFatigueHotSpotEffectiveStressMethodS4341 method,
                                        double sigmaNormalRange, double tauParallelRange)
        {
            // Negative inputs are collected first so that a single exception reports both at once.
            var negativeInput = new System.Collections.Generic.List<string>(2);

            if (sigmaNormalRange < 0.0)
            {
                negativeInput.Add($"{nameof(sigmaNormalRange)} = {sigmaNormalRange}");
            }

            if (tauParallelRange < 0.0)
            {
                negativeInput.Add($"{nameof(tauParallelRange)} = {tauParallelRange}");
            }

            if (negativeInput.Count > 0)
            {
                // The first argument fills the parameter-name slot with the joined "name = value"
                // pairs, and the message repeats them.
                throw new System.ArgumentOutOfRangeException(
                    string.Join(", ", negativeInput),
                    $"{nameof(HotSpotStressMethodS4341)} -- Stress ranges must be non-negative. Negative: " +
                    $"{string.Join("; ", negativeInput)}.");
            }

            _method = method;
            // Gamma stays 1.0, so the shared equation adds no scaling and the Method B factor is
            // applied afterwards instead.
            _gamma = 1.0;

            // Computed once here and never recomputed, since the property has only a getter.
            EffectiveStressRange = ComputeEffectiveStressRange(sigmaNormalRange, tauParallelRange);
        }

        public double EffectiveStressRange { get; }

        #region Private Methods --------------------------------------------------------------------------

        /// <summary>
        /// Equation 4311 -- F124
        /// </summary>
        public static
        double Equation4311AndF124(double gamma, double sigmaNormalRange, double tauParallelRange)
        {
            // Example: σ = 100 and τ = 50 give 10000 + 0.81·2500 = 12025, and sqrt(12025) ≈
            // 109.66, which is then multiplied by gamma.
            return gamma * System.Math.Sqrt(System.Math.Pow(sigmaNormalRange, 2) +
                                            Beta * System.Math.Pow(tauParallelRange, 2));
        }

        // This is only needed because the SESAM variant requires capabilities that are not defined in the 
        // general standard.
        double ComputeEffectiveStressRange(double sigmaNormalRange, double tauParallelRange)
        {
            var baseValue = Equation4311AndF124(_gamma, sigmaNormalRange, tauParallelRange);

            // Continuing the example, method A returns about 109.66.
            if (_method == SesamFatigueHotSpotEffectiveStressMethodS4341.A)
            {
                return baseValue;
            }

            // Any non-A value gets here, so 1.12 · 109.66 ≈ 122.82.
            return GammaMethodB * baseValue;
        }
        #endregion Private Methods -----------------------------------------------------------------------
    }
}
