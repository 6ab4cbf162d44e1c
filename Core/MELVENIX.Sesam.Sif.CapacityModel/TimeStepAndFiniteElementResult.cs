using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Holds the morison excitation result for one time step
    /// </summary>
    public class TimeStepAndFiniteElementResult : ITimeStepAndFiniteElementResult
    {
        /// <summary>
        /// Time step for which results are computed
        /// </summary>
        /// <param name="timeStep">time step of the results</param>
        /// <param name="timeStepResult">The resulting finite element result</param>
        public TimeStepAndFiniteElementResult(IFiniteElementResultCase timeStep, IFiniteElementResult timeStepResult)
        {
            TimeStep = timeStep;
            Result = timeStepResult;
        }

        /// <summary>
        /// Time step for which result has been made
        /// </summary>
        public IFiniteElementResultCase TimeStep { get; }

        /// <summary>
        /// Result
        /// </summary>
        public IFiniteElementResult Result { get; }
    }
}
