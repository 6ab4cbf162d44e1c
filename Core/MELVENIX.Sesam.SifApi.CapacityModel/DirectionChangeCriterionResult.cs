/*
 * Holds a maximum excursion in degrees and whether the criterion holds.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel;

public sealed record DirectionChangeCriterionResult(double MaxExcursionDeg, bool SatisfiesCriterion);
