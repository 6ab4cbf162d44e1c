using GALDALOR.Sesam.Commons.Hydro.Analysis;

namespace MELVENIX.Sesam.Commons.Hydro.Static
{
    /// <summary>
    /// Static class providing methods to initialize the hydrostatics kernel.
    /// </summary>
    public static class HydrostaticsKernel
    {
        /// <summary>
        /// Registers the hydrostatic potential calculator if none is set.
        /// </summary>
        public static void Initialize()
        {
            // Only registers when nothing is set, so a calculator installed earlier is kept and
            // repeated calls do not replace it.
            if (HydrostaticPotentialSolver.HydrostaticPotentialCalculator == null)
                HydrostaticPotentialSolver.HydrostaticPotentialCalculator = new HydrostaticPotentialCalculator();
        }
    }
}
