namespace MELVENIX.Sesam.Core.Messages;

/// <summary>
/// Options for how we reconstruct pulsation and vibration for time series.
/// </summary>
public enum UlsReconstructionOptions
{
  /// <summary>
  /// None, no reconstruction should be performed.
  /// </summary>
  None,

  /// <summary>
  /// Perform reconstruction per capacity model (ground level load cases) and only reconstruct used load sets.
  /// </summary>
  PerCapacityModel,

  /// <summary>
  /// Perform reconstruction per time step (if time series only) and only reconstruct used load sets.
  /// </summary>
  PerTimeStep
}
