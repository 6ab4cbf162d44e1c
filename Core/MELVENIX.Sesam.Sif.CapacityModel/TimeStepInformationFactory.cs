using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>Factory to create time step information</summary>
    public static class TimeStepInformationFactory
    {
        /// <summary>Instantiate time step information without delta time</summary>
        /// <param name="firstTimeStep">First time step</param>
        /// <param name="lastTimeStep">Last time step</param>
        /// <returns>Instance of ITimeStepInformation</returns>
        public static ITimeStepInformation Create(double firstTimeStep, double lastTimeStep)
        {
            // The delta step is left as NaN here, so IsDeltaTimeStepDefined reports false for
            // objects created through this overload.
            return new TimeStepInformation(firstTimeStep, lastTimeStep);
        }

        /// <summary>Instantiate time step information with delta time</summary>
        /// <param name="firstTimeStep">First time step</param>
        /// <param name="lastTimeStep">Last time step</param>
        /// <param name="deltaTimeStep">Time step increment</param>
        /// <returns>Instance of ITimeStepInformation</returns>
        public static ITimeStepInformation Create(double firstTimeStep, double lastTimeStep, double deltaTimeStep)
        {
            // The delta is stored as given, so passing NaN still makes IsDeltaTimeStepDefined
            // false.
            return new TimeStepInformation(firstTimeStep, lastTimeStep, deltaTimeStep);
        }
    }
}
