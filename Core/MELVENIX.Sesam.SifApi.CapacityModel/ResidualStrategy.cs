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
    CD,

    // The names the counters, accumulators and workflow of the capacity model use.
    /// <summary>The residue is left uncounted.</summary>
    None,
    /// <summary>4-point counting: the residue's turning points are paired as in the 2024 CD rule.</summary>
    Cd2024,
    /// <summary>4-point counting: each unpaired turning point pair of the residue is a half cycle.</summary>
    UnPairedTurningPoints,
    /// <summary>Residual half cycles are counted with the average stress of their end points.</summary>
    HalfCycleWithAverageStress,
    /// <summary>The residual history is counted before the new segment.</summary>
    ResiudalHistoryFirst,
    /// <summary>ASTM 3-point rule: residual ranges count as half cycles.</summary>
    AstmHalfCycle,
    /// <summary>Segment-wise counting: the residue of the whole segment is counted at the end.</summary>
    FullSegment,
    /// <summary>No final counting: the residue stays for the associated ranges.</summary>
    NoFinalCounting,
    /// <summary>ASTM 3-point rule with the residue added to the finite cycles.</summary>
    AddResiduumToAstmFiniteCycles,
    /// <summary>ASTM 3-point rule with its half-cycle correction, keeping the residue.</summary>
    ApplyCorrectionToAstmAndKeepResiduum,
    /// <summary>The residual result is derived by interpolation (workflow default).</summary>
    DeriveInterpolatedResult
}
