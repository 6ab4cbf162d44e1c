/*
 * Record with get-only properties that pairs the averaged force components with the time-step
 * window they came from; MeanForceComputer returns an empty MeanForces when no step in the window
 * had input.
 */
namespace MELVENIX.Sesam.RecTool.Core
{
    public record MeanForce
    {
        public MeanForce(double[] meanForces, int firstTimeStepIndex, int numberOfTimeStepIndices)
        {
            MeanForces = meanForces;
            FirstTimeStepIndex = firstTimeStepIndex;
            NumberOfTimeStepIndices = numberOfTimeStepIndices;
        }

        public double[] MeanForces { get; }

        public int FirstTimeStepIndex { get; }

        public int NumberOfTimeStepIndices { get; }
    }
}
