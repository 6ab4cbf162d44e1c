/*
 * Carries the outcome for one hot spot, identified by analysis model id and hot spot model number.
 */
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.SifApi.CapacityModel;

/// <summary>
/// DamagePerCurve groups per-result-point cycle arrays under each selector and curve name pair.
/// </summary>
public sealed record HotSpotPipelineHotSpotOutput(
    (int AnalysisModelId, int HotSpotModelNumber) HotSpotModelId,
    int NumberOfResultPoints,
    bool SnSelectorValid,
    bool Skipped,
    string? SkipReason,
    IAngleAssessment? AngleAssessment,
    IDamageClassificationAssessment? DamageClassification,
    Dictionary<(string SelectorName, string CurveName), List<(int ResultPointId, double[] CyclesWithRatio)>> DamagePerCurve,
    SectorDamageAggregationResult? AggregationResult,
    Pvfatdam Pvfatdam);
