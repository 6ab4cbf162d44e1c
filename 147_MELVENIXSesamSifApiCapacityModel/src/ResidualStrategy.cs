namespace MELVENIX.Sesam.SifApi.CapacityModel;

/// <summary>
/// Chooses how stress that is left unpaired after cycle counting contributes to fatigue.
/// </summary>
public enum ResidualStrategy
{
    /// <summary>No residual applied. Chain unpaired residual is disposed.</summary>
    NoPair,

    /// <summary>
    ///     Residual <c>= (max - min) / 2</c>. Used by chain fatigue.
    /// </summary>
    HalfCycles,

    /// <summary>
    ///     Residual <c>= value[j] - mean</c> (full signed residual, zero-mean representation). Used by coordinate-descent fatigue.
    /// </summary>
    CD
}
