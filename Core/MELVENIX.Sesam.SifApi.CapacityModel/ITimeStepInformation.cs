/*
 * Describes a time axis: its first and last step, its length, and a step size whose presence is
 * flagged by IsDeltaTimeStepDefined. Only the last step can be changed after creation.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel;

public interface ITimeStepInformation
{
    double FirstTimeStep { get; }

    double LastTimeStep { get; }

    double DeltaTimeStep { get; }

    bool IsDeltaTimeStepDefined { get; }

    double LengthOfTimeHistory { get; }

    void UpdateLastTimeStep(double lastTimeStep);
}
