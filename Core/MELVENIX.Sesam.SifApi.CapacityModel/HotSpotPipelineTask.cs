/*
 * Groups the data for one hot spot task, keyed by its model id pair.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel;

/// <summary>
/// HotSpotFinalResults, a SortedDictionary, enumerates its lists in ascending key order.
/// </summary>
public sealed record HotSpotPipelineTask(
    (int AnalysisModelId, int HotSpotModelNumber) HotSpotModelId,
    IFatigueCheckPointHotSpot FatigueCheckPointHotSpot,
    SortedDictionary<int, List<HotSpotFinalResult>> HotSpotFinalResults,
    ITimeStepInformation TimeStepInformation,
    ISnCurveSectorSelector SnCurveSectorSelector,
    int FatigueCheckPointSide,
    int ResultId);
