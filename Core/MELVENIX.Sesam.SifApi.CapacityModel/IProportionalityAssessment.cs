using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Whether the principal stress directions of a history stay proportional, judged against the
    /// S-N sector boundaries.
    /// </summary>
    public interface IProportionalityAssessment
    {
        (double PIScore, ProportionalityRiskLevel RiskLevel, string? InconclusiveReason) ComputeProportionalityIndex(IReadOnlyList<double> boundariesDeg);
    }
}
