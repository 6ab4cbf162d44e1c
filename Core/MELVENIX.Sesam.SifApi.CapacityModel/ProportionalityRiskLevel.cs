namespace MELVENIX.Sesam.SifApi.CapacityModel;

/// <summary>
/// Traffic-light grading; the comments give the meaning of each level.
/// </summary>
public enum ProportionalityRiskLevel
{
    Green, // Valid
    Yellow, // Proxy
    Red, // Poor
    // the levels of the proportionality index calculator
    Proportional,
    MinorDeviation,
    SignificantDeviation,
    Inconclusive
}
