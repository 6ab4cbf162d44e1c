using MELVENIX.Sesam.SifApi.CapacityModel;
using static System.FormattableString;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>Time step information</summary>
    public class TimeStepInformation : ITimeStepInformation
    {
        /// <summary>Instantiate time step information with delta time</summary>
        /// <param name="firstTimeStep">First time step</param>
        /// <param name="lastTimeStep">Last time step</param>
        /// <param name="deltaTimeStep">Time step increment</param>
        public TimeStepInformation(double firstTimeStep, double lastTimeStep, double deltaTimeStep)
        {
            FirstTimeStep = firstTimeStep;
            LastTimeStep = lastTimeStep;
            DeltaTimeStep = deltaTimeStep;
        }

        /// <summary>Instantiate time step information</summary>
        /// <param name="firstTimeStep">First time step</param>
        /// <param name="lastTimeStep">Last time step</param>
        public TimeStepInformation(double firstTimeStep, double lastTimeStep)
        {
            FirstTimeStep = firstTimeStep;
            LastTimeStep = lastTimeStep;
            // NaN marks that no step was given; callers should use IsDeltaTimeStepDefined, because
            // NaN == NaN is false.
            DeltaTimeStep = double.NaN;
        }

        /// <summary>First time step</summary>
        public double FirstTimeStep { get; }

        /// <summary>Last time step</summary>
        public double LastTimeStep { get; private set; }

        /// <summary>Length of time steps - delta time step</summary>
        public double DeltaTimeStep { get; }

        /// <summary>Is Time step specified</summary>
        public bool IsDeltaTimeStepDefined => !double.IsNaN(DeltaTimeStep);

        /// <summary>Length of time series history, last minus first time step</summary>
        public double LengthOfTimeHistory => LastTimeStep - FirstTimeStep;

        /// <summary>Update last time step</summary>
        /// <param name="lastTimeStep">Last time step</param>
        public void UpdateLastTimeStep(double lastTimeStep)
        {
            // Only the last step can change, so LengthOfTimeHistory changes with it while the
            // first step and the delta stay fixed.
            LastTimeStep = lastTimeStep;
        }
    }
}
