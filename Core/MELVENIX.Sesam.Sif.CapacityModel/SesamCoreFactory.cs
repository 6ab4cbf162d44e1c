using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Factory class for creating capacity model fatigue runners
/// </summary>
public static class SesamCoreFactory
{
    /// <summary>
    /// Creates a new <see cref="FatigueRunner{T}"/>.
    /// </summary>
    /// <param name="isStandard"> True = Output will be postprocessed inside the Fatigue Runner, False = GUI fatigue </param>
    /// <returns> A new <see cref="FatigueRunner{T}"/>. </returns>
    public static IFatigueRunner<T> Create<T>(bool isStandard = true) where T : IFatigueCheckPoint
    {
        // Each call creates a new runner, so no state is shared between runs.
        return new FatigueRunner<T>(isStandard);
    }
}
