namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;

/// <summary>
/// Controls whether to output fatigue damage curves.
/// </summary>
/// <remarks>
/// If 'On', a file containing fatigue damage vs. time curves for the checkpoints for
/// each element within the range of time given through one of the time selection
/// directives on this page will be generated.
///<p/>
/// If 'Off', the fatigue damage vs. time file will not be generated and previously
/// existing files will not be deleted.
/// </remarks>
public enum TimeFatigueDamage
{
    /// <summary>
    /// On is the zero value, so an unset field of this type means On.
    /// </summary>
    On,
    Off,
}
