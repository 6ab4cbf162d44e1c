/*
 * Returns an IHotSpotStress by overload: an S4341 method value gives HotSpotStressMethodS4341, a
 * gamma with two ranges gives HotSpotStressMethodCF12, and a gamma with three ranges gives
 * HotSpotStressMethodBasicShear. Each computer gets the arguments unchanged.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Factory method helpers for known hot-spot stress computers.
    /// </summary>
    public static class HotSpotStressComputerFactory
    {
        /// <summary>
        /// Create S4341 stress computer helper with concrete parameters.
        /// </summary>
        public static
        IHotSpotStress Create(SesamFatigueHotSpotEffectiveStressMethodS4341 method,
                              double sigmaNormalRange, double tauParallelRange)
        {
            return new HotSpotStressMethodS4341(method, sigmaNormalRange, tauParallelRange);
        }


        /// <summary>
        /// This overload and the next share a gamma-first signature, so only the argument count
        /// separates them. Three doubles reach this one, and four doubles reach the next.
        /// </summary>
        public static
        IHotSpotStress Create(double gamma, double sigmaNormalRange, double tauParallelRange)
        {
            return new HotSpotStressMethodCF12(gamma, sigmaNormalRange, tauParallelRange);
        }

        public static IHotSpotStress Create(double gamma, double sigmaNormalRange,
                                            double sigmaParallelRange, double tauParallelRange)
        {
            return new HotSpotStressMethodBasicShear(gamma, sigmaNormalRange, sigmaParallelRange, tauParallelRange);           
        }      
    }
}
