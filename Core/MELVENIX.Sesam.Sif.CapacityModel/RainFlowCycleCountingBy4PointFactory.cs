using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// The IRainFlowCycleCounting concrete object is created by this factory to hide the implementation from the caller.
/// </summary>
public static class RainFlowCycleCountingBy4PointFactory
{
    /// <summary>
    /// Create a RainFlowCycleCountingBy4Point object
    /// </summary>
    /// <returns> The object that implements the IRainflowCycleCount interface </returns>
    public static IRainflowCycleCount Create()
    {
        // Each call returns a new counter, so the counting state is never shared between callers.
        return new RainFlowCycleCountingBy4Point();
    }

    /// <summary>
    /// Create a RainFlowCycleCountingBy4Point object
    /// </summary>
    /// <returns> The object that implements the IRainflowCycleCounter interface </returns>
    public static IRainflowCycleCounter CreateCounter()
    {
        // This is the same concrete type as Create, exposed through the IRainflowCycleCounter
        // interface instead of IRainflowCycleCount.
        return new RainFlowCycleCountingBy4Point();
    }

    /// <summary>
    /// Create a RainFlowCycleCountingBy4PointExtended object for computing the associated stress range at the same time as the primary stress range.
    /// </summary>
    /// <param name="numberOfAssociatedStressComponents"> The number of associated stress components </param>
    /// <param name="associatedStressRangeMethod"> Method for computing of the associated stress ranges </param>
    /// <returns> The object that implements the IRainflowCycleCounter interface </returns>
    public static IRainflowCycleCounter CreateCounter(int numberOfAssociatedStressComponents, AssociatedStressRangeMethod associatedStressRangeMethod)
    {
        // The extended counter also carries associated stress components, so its range output
        // differs from the plain four-point counter; the two are not interchangeable.
        return new RainFlowCycleCountingBy4PointExtended(numberOfAssociatedStressComponents, associatedStressRangeMethod);
    }
}
