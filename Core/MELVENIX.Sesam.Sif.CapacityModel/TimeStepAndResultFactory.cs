using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Factory for creating instances of the ITimeStepAndResult interface
    /// </summary>
    public static class TimeStepAndResultFactory
    {
        /// <summary>
        /// The factory method TimeStepAndResult
        /// </summary>
        /// <param name="timeStep"> time step for which result has been made </param>
        /// <param name="timeStepResult"> finite element results per element number </param>
        /// <returns>Instance of ITimeStepAndResult</returns>
        public static ITimeStepAndResult Create(IFiniteElementResultCase timeStep, SortedDictionary<int, List<HotSpotResult>> timeStepResult)
        {
            // The dictionary is stored by reference, not copied.
            return new TimeStepAndResult(timeStep, timeStepResult);
        }
    }

}
