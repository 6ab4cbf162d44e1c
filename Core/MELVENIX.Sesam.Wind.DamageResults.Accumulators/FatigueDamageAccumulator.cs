/*
 * Turns fatigue damage rows into ResultsData, either keeping every scaled damage per load case or
 * only one summed damage per hotspot. GetHotSpotIdByBeamIdAndResultsByLoadcase picks the path from
 * the export scope. It turns any exception into a logged error and an empty result. Both paths
 * build the hotspot id from the beam name and side split out of the Beam text, and map that id to
 * the bare beam name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using MELVENIX.Sesam.Results.Implementations;
using MELVENIX.Sesam.Results.Services.Interfaces;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.DamageResults.Accumulators;

public class FatigueDamageAccumulator
{
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

    public ResultsData GetHotSpotIdByBeamIdAndResultsByLoadcase(IEnumerable<FatDam> fatDamResults, ResultExportScope resultsScope)
    {
        try
        {
            // AllResults keeps every scaled damage grouped by load case; any other scope gives
            // only the summed damage per hotspot.
            return resultsScope == ResultExportScope.AllResults ? PrepareData(fatDamResults) : PrepareAccumulatedData(fatDamResults);
        }
        catch (Exception ex)
        {
            // The exception does not reach the caller: any partly built data is dropped and an
            // empty ResultsData is returned.
            Log.Error($"Exception in {nameof(GetHotSpotIdByBeamIdAndResultsByLoadcase)}: ", ex);
        }
        return new ResultsData();
    }

    internal static ResultsData PrepareData(IEnumerable<FatDam> fatDamResults)
    {
        var res = new ResultsData();
        foreach (var fatDamRes in fatDamResults)
        {
            var resultId = BeamDomainId.CreateId(GetBeamName(fatDamRes), GetSide(fatDamRes), fatDamRes.RelPos, fatDamRes.Hotsp);
            // Indexer assignment, so a repeated hotspot id overwrites the earlier name instead of
            // throwing.
            res.Results.byBeamById[resultId] = GetBeamName(fatDamRes);
            foreach (var damage in fatDamRes.Damages)
            {
                // Results are grouped by the raw LoadCase string; Guid.Parse throws on a value
                // that is not a GUID, which ends the whole call in the catch above.
                var key = damage.LoadCase;
                var newResult = new Result(Guid.Parse(damage.LoadCase), resultId, damage.Scaled);
                // Item2 is the tuple's second element, the same dictionary as byLoadcase.
                if (!res.Results.Item2.TryGetValue(key, out var value))
                    value = res.Results.Item2[key] = new List<Result>();
                value.Add(newResult);
            }
        }
        return res;
    }

    internal static ResultsData PrepareAccumulatedData(IEnumerable<FatDam>? fatDamResults)
    {
        var res = new ResultsData();

        // Null input gives no load case keys at all, while an empty sequence still gets both keys
        // below with empty lists.
        if (fatDamResults == null)
            return res;
        var resultsOnHotspots = new List<Result>();
        var resultsOnJoints = new List<Result>();
        foreach (var fatDamRes in fatDamResults)
        {
            var resultId = BeamDomainId.CreateId(GetBeamName(fatDamRes), GetSide(fatDamRes), fatDamRes.RelPos, fatDamRes.Hotsp);
            res.Results.byBeamById[resultId] = GetBeamName(fatDamRes);
            resultsOnHotspots.Add(new Result(Guid.Parse("00000000-0000-0000-0000-000000000000"), resultId, fatDamRes.DamSum));

            // Only a Joint that does not parse as a number under invariant culture gets a joint
            // result: "J12" is added, "101" or "1,000.5" is skipped.
            if (!double.TryParse(fatDamRes.Joint, NumberStyles.Number, CultureInfo.InvariantCulture, out _))
                resultsOnJoints.Add(new ResultOnJoint(Guid.Parse("00000000-0000-0000-0000-000000000003"), resultId, fatDamRes.DamSum, fatDamRes.Joint));
        }

        res.Results.Item2.Add(Guid.Parse("00000000-0000-0000-0000-000000000000").ToString(), resultsOnHotspots);
        res.Results.Item2.Add(Guid.Parse("00000000-0000-0000-0000-000000000003").ToString(), resultsOnJoints);
        return res;
    }

    private static string GetSide(FatDam fatDam)
    {
        // A Beam such as "B7(top)" with Side "S1" gives side "S1(top)" here and beam name "B7" in
        // GetBeamName; text starting with "(" or lacking either bracket passes through unchanged.
        if (fatDam.Beam.Contains('(') && fatDam.Beam.Contains(')'))
        {
            var beginIndex = fatDam.Beam.IndexOf("(", StringComparison.Ordinal);
            if (beginIndex > 0)
                return $"{fatDam.Side}({fatDam.Beam.Substring(beginIndex + 1).TrimEnd(')')})";
        }
        return fatDam.Side;
    }

    private static string GetBeamName(FatDam fatDam)
    {
        if (fatDam.Beam.Contains('(') && fatDam.Beam.Contains(')'))
        {
            var beginIndex = fatDam.Beam.IndexOf("(", StringComparison.Ordinal);
            if (beginIndex > 0)
                return fatDam.Beam[..beginIndex];
        }
        return fatDam.Beam;
    }
}
