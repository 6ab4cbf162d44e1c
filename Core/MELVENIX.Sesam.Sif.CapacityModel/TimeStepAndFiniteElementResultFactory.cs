using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Factory for creating instances of the ITimeStepAndFiniteElementResult interface
    /// </summary>
    public static class TimeStepAndFiniteElementResultFactory
    {
        /// <summary>
        /// The factory method TimeStepAndResult
        /// </summary>
        /// <param name="timeStep"> time step for which result has been made </param>
        /// <param name="timeStepResult"> finite element results per element number </param>
        public static ITimeStepAndFiniteElementResult Create(IFiniteElementResultCase timeStep, IFiniteElementResult timeStepResult)
        {
            // Both arguments are stored as given, and neither is checked for null.
            return new TimeStepAndFiniteElementResult(timeStep, timeStepResult);
        }
    }

}
