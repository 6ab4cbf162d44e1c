using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Whether the principal stress directions of a history stay proportional, judged against the
    /// S-N sector boundaries.
    /// </summary>
    public interface IProportionalityAssessment
    {
        (double overallCpi, ProportionalityRiskLevel riskLevel, string recommendation) ComputeProportionalityIndex(IReadOnlyList<double> boundariesDeg);
    }
}
