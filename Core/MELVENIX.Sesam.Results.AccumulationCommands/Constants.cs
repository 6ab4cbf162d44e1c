namespace MELVENIX.Sesam.Results.AccumulationCommands;

/// <summary>
/// Year limits for accumulation time; the default must stay within the maximum.
/// </summary>
internal static class Constants
{
	/// <summary>
	/// Default accumulation time in years.
	/// </summary>
	internal const double DefaultAccumulationTime = 20;

	/// <summary>
	/// Maximum accumulation time in years.
	/// </summary>
	internal const double MaxAccumulationTime = 1000.0;
}
