using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Factory that return a new level stress object
/// </summary>
public static class LevelStressFactory
{
    /// <summary>
    /// A new level stress object
    /// </summary>
    public static ILevelStress Create(int order = 3, bool complex = false)
    {
        // Defaults give a real-only vector of three components, the form used by the level stress
        // computer.
        return new LevelStress(order, complex);
    }
}
