using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Computes the stress at the hot-spot. Supports all methods for HotSpot-stresses.
/// </summary>
public static class LevelStressInterpolatedFactory {
	/// <summary>
	/// Creates a ILevelStressInterpolated based on method and surface/membrane.
	/// </summary>
	public static ILevelStressInterpolated Create(int order = 3, bool complex = false) {
		// Every call returns a fresh accumulator, so levels and points never share state; the
		// defaults are order 3 and real values.
		return new LevelStressInterpolated(order, complex);
	}
}
