using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using System.Globalization;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Holds the morison excitation result for one time step
    /// </summary>
    public class TimeStepAndResult : ITimeStepAndResult
    {
        /// <summary>
        /// Time step for which results are computed
        /// </summary>
        /// <param name="timeStep">time step of the results</param>
        /// <param name="timeStepResult"> finite element results per element number </param>
        public TimeStepAndResult(IFiniteElementResultCase timeStep, SortedDictionary<int, List<HotSpotResult>> timeStepResult)
        {
            TimeStep = timeStep;
            // The dictionary is stored by reference, so changes the caller makes afterwards will
            // show in both GetResult and Results.
            Results = timeStepResult;
        }

        /// <summary>
        /// Time step for which result has been made
        /// </summary>
        public IFiniteElementResultCase TimeStep { get; }

        /// <summary>
        /// Returns the result (morison element result) for a specified Sesam element number
        /// </summary>
        /// <param name="elementId">sesam element number</param>
        /// <returns>the result (morison element result) for the specified Sesam element id</returns>
        public List<HotSpotResult> GetResult(int elementId)
        {
            // An element with no entry causes a throw; an entry that holds an empty list is still
            // returned as it is.
            if (Results.TryGetValue(elementId, out var output))
            {
                return output;
            }
            else
            {
                throw new ApplicationException("TimeStepAndResult.GetResult -- no result found for element: " + elementId.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Time step to step finite element results for fatigue check, ten values per element
        /// </summary>
        public SortedDictionary<int, List<HotSpotResult>> Results { get; }
    }
}
