namespace MELVENIX.Sesam.SifApi.CapacityModel;

/// <summary>
///     Selects how the shear-to-normal stress ratio is computed for fatigue scf.
/// </summary>
public enum ShearNormalRatioMethod
{
    /// <summary>tauSigmaRatio = 0 always (Class A, sigma-only behaviour).</summary>
    None,

    /// <summary>One ratio per (t0, t1) time-step span, computed from global sigma range and global tau range.</summary>
    GlobalRange,

    /// <summary>One ratio per full turning-point cycle = sumTau / (maxSq - minSq) on that cycle's stresses.</summary>
    PerCycle
}
