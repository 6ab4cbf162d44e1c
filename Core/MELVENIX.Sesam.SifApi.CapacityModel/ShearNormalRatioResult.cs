namespace MELVENIX.Sesam.SifApi.CapacityModel;

/// <summary>
/// Represents the result of the shear-to-normal stress ratio check (MELVENIX-RP-C203 Section 2.9.4).
/// </summary>
/// <param name="ShearStressRange">The shear stress range (tau_x).</param>
/// <param name="NormalStressRange">The normal stress range (sigma_x).</param>
/// <param name="Ratio">The computed ratio tau_x / sigma_x.</param>
/// <param name="SatisfiesCriterion">
/// <c>true</c> when the ratio is within the permitted limit; otherwise <c>false</c>.
/// </param>
public sealed record ShearNormalRatioResult(
    double ShearStressRange,
    double NormalStressRange,
    double Ratio,
    bool SatisfiesCriterion);
