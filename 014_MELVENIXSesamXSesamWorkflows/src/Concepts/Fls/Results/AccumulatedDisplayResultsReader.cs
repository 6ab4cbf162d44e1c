/*
 * Turns the accumulated fatigue results JSON into display rows for three run types: element
 * screening, hotspot plate and multidirectional hotspot plate. Each public method first builds a
 * lookup keyed by check point id from the capacity model file, which gives element numbers for
 * screening and hotspot names for the hotspot runs. It then reads the JSON results through
 * AccumulatedResultsReader and projects each result into a row, filling in the looked-up value.
 * The capacity model and the results are both read from the directory held by the path builder. A
 * missing model file gives an empty lookup, and a null result list gives an empty row list, so
 * neither case throws.
 */
using MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results.Dto;
using MELVENIX.SesamX.SesamWorkflows.Concepts.Uls.CapacityModel;
using MELVENIX.SesamX.SesamWorkflows.Enums;
using MELVENIX.SesamX.SesamWorkflows.Utilities;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ApplicationCore.Infrastructure;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results;

public class AccumulatedDisplayResultsReader
{
    private readonly IJsonSerializer _jsonSerializer;
    private readonly PathBuilder _pathBuilder;
    private readonly string _capacityModelFileName;

    public AccumulatedDisplayResultsReader(IJsonSerializer jsonSerializer, PathBuilder pathBuilder, string capacityModelFileName)
    {
        _jsonSerializer = jsonSerializer;
        _pathBuilder = pathBuilder;
        _capacityModelFileName = capacityModelFileName;
    }

    public async Task<List<ScreeningAccumulationResultRow>> GetScreeningResults()
    {
        var checkPointIdToElement = GetCheckPointIdToElementMap();

        var jsonResults = await ReadResultsFromAccumulatedJson(FatigueRunType.Screening);

        if (jsonResults == null)
        {
            return new List<ScreeningAccumulationResultRow>();
        }

        // A check point missing from the element map gets element number 0 from GetValueOrDefault,
        // not an exception.
        return jsonResults.Select(p => new ScreeningAccumulationResultRow
        {
            CheckPointId = p.CheckPoint.id,
            Damage = p.Fatigue.damage,
            LoadCase = p.WorstLoadCase.name,
            ElementNumber = checkPointIdToElement.GetValueOrDefault(p.CheckPoint.id),
            PlateSide = p.Fatigue.plateSide
        }).ToList();
    }

    public async Task<List<HotspotAccumulationResultRow>> GetHotspotResults()
    {
        var checkPointIdToHotspot = GetCheckPointIdToHotspotMap();

        var jsonResults = await ReadResultsFromAccumulatedJson(FatigueRunType.HotspotPlate);

        if (jsonResults == null)
        {
            return new List<HotspotAccumulationResultRow>();
        }

        // A check point with no matching hotspot in the capacity model gets a null HotSpot name.
        return jsonResults.Select(p => new HotspotAccumulationResultRow
        {
            CheckPointId = p.CheckPoint.id,
            Damage = p.Fatigue.damage,
            LoadCase = p.WorstLoadCase.name,
            PlateSide = p.Fatigue.plateSide,
            HotSpot = checkPointIdToHotspot.GetValueOrDefault(p.CheckPoint.id)
        }).ToList();
    }

    public async Task<List<HotspotMultidirectionalAccumulationResultRow>> GetHotspotMultidirectionalResults()
    {
        var checkPointIdToHotspot = GetCheckPointIdToHotspotMap();

        var jsonResults = await ReadResultsFromAccumulatedJson(FatigueRunType.HotspotPlateMultidirectional);

        if (jsonResults == null)
        {
            return new List<HotspotMultidirectionalAccumulationResultRow>();
        }

        // DamageSector comes from the fatigue record's dominating damage type and is the only
        // field these rows add over the plain hotspot rows.
        return jsonResults.Select(p => new HotspotMultidirectionalAccumulationResultRow
        {
            CheckPointId = p.CheckPoint.id,
            Damage = p.Fatigue.damage,
            LoadCase = p.WorstLoadCase.name,
            PlateSide = p.Fatigue.plateSide,
            HotSpot = checkPointIdToHotspot.GetValueOrDefault(p.CheckPoint.id),
            DamageSector = p.Fatigue.dominatingDamageType
        }).ToList();
    }

    /// <summary>
    /// The hotspot name becomes the value and the hotspot's check point id becomes the key, so rows
    /// can be matched by id.
    /// </summary>
    private Dictionary<int, string> GetCheckPointIdToHotspotMap()
    {
        // The model file is resolved in the same directory that ReadResultsFromAccumulatedJson
        // scans for results.
        string path = _pathBuilder.Combine(_capacityModelFileName).ToPath();
        if (!File.Exists(path))
        {
            return new Dictionary<int, string>();
        }

        (var capacityModel, ResultCode code) = CapacityModelHelper.LoadHotspotCapacityModel(path);

        // ToDictionary throws if two hotspots share a check point id, so ids in the model must be
        // unique.
        Dictionary<int, string> checkPointToHotspotMap =
            capacityModel?.Hotspots?.ToDictionary(p => p.HotSpot.CheckPointId, p => p.Name) ??
            new Dictionary<int, string>();
        return checkPointToHotspotMap;
    }

    /// <summary>
    /// A new AccumulatedResultsReader is built on every call, so the directory is rescanned each
    /// time. The result can be null, so callers must check it.
    /// </summary>
    private async Task<List<JsonAccumulatedResult>> ReadResultsFromAccumulatedJson(FatigueRunType runType)
    {
        var reader = new AccumulatedResultsReader(_pathBuilder.ToPath(), runType);

        return await reader.ReadResults(_jsonSerializer);
    }

    /// <summary>
    /// As with the hotspot map, a null model or null element list here gives an empty map instead of
    /// throwing.
    /// </summary>
    private Dictionary<int, int> GetCheckPointIdToElementMap()
    {
        // When the capacity model file is absent, screening rows still come out, each with element
        // number 0.
        string path = _pathBuilder.Combine(_capacityModelFileName).ToPath();
        if (!File.Exists(path))
        {
            return new Dictionary<int, int>();
        }

        (var capacityModel, ResultCode code) = CapacityModelHelper.LoadScreeningCapacityModel(path);

        // As with hotspots, duplicate check point ids among the screening elements make
        // ToDictionary throw.
        Dictionary<int, int> checkPointToElementMap =
            capacityModel?.ScreeningElements?.ToDictionary(p => p.CheckPointId, p => p.Element) ??
            new Dictionary<int, int>();
        return checkPointToElementMap;
    }
}
