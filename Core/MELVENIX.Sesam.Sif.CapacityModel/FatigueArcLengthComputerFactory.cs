using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Factory for default fatigue arc-length computation strategy.
    /// </summary>
    public static class FatigueArcLengthComputerFactory
    {
        /// <summary>
        /// Creates the default fatigue arc-length computation implementation.
        /// </summary>
        /// <param name="curveFit">The fatigue curve fit strategy.</param>
        public static IFatigueArcLengthComputer Create(IFatigueCurveFit curveFit)
        {
            return new FatigueArcLengthComputer(curveFit);
        }
    }
}
