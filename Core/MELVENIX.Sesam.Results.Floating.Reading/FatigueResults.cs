/*
 * Reads fatigue damage for checkpoints (screening elements or hot spots) and folds it into a
 * dictionary keyed by checkpoint id, holding one FlsResult per result case id. ReadResults starts
 * from an empty dictionary, while ReadResultsAndAggregateWith can be called again with the same
 * dictionary to combine several reads. A new checkpoint id adds an entry, and a new result case id
 * on a known checkpoint appends a result. A result case id already present is rebuilt in place
 * from the new accumulated data and the stored array. The factory picks the element or hot spot
 * administrator by overload.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MELVENIX.Sesam.Results.Floating.Core;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.Sif.ResultInterpreter;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.ResultInterpreter;
using HotSpot = MELVENIX.Sesam.Results.Floating.Core.HotSpot;

#endregion

namespace MELVENIX.Sesam.Results.Floating.Reading;

#region CheckpointWithResults

/// <summary>
/// Pairs one checkpoint with its fatigue limit state results; the merge logic below keeps at most
/// one entry per result case id in the list.
/// </summary>
public class CheckpointWithResults<TCheckpoint, TDamage>
    where TCheckpoint : ISesamCheckPoint
    where TDamage : ISesamDamageData
{
    /// <summary>
    /// Required, so every instance must set the checkpoint in its object initializer.
    /// </summary>
    public required TCheckpoint Checkpoint { get; init; }
    public List<FlsResult<TDamage>> FatigueLimitStateResults { get; init; } = [];
}

public class ElementWithResults : CheckpointWithResults<Element, ElementDamage>;

public class HotSpotWithResults : CheckpointWithResults<HotSpot, HotSpotDamage>;

#endregion

#region FatigueResultAdministrator

/// <summary>
/// The subclasses share the reader and differ only in how they turn its damage results into
/// checkpoint entries.
/// </summary>
public abstract class FatigueResultAdministratorBase<TCheckpointWithResults>(IFatigueLimitStateReader fatigueLimitStateReader)
    : IFatigueResultAdministrator<TCheckpointWithResults>
{
    /// <summary>
    /// The element subclass casts this to IFatigueLimitStateReaderScreening, and the hot spot
    /// subclass uses it directly.
    /// </summary>
    protected readonly IFatigueLimitStateReader FatigueLimitStateReader = fatigueLimitStateReader;

    /// <summary>
    /// Convenience form of ReadResultsAndAggregateWith that fills a fresh dictionary and returns
    /// it.
    /// </summary>
    public Dictionary<int, TCheckpointWithResults> ReadResults(double occurrenceFactor)
    {
        Dictionary<int, TCheckpointWithResults> results = [];
        ReadResultsAndAggregateWith(results, occurrenceFactor);
        return results;
    }

    /// <summary>
    /// Implementations mutate initialResults in place rather than returning a new dictionary.
    /// </summary>
    public abstract void ReadResultsAndAggregateWith(Dictionary<int, TCheckpointWithResults> initialResults, double occurrenceFactor);

    /// <summary>
    /// Wraps a raw accumulated array so the factory can combine it with the data already stored for
    /// the same result case.
    /// </summary>
    protected static Pvfatdam CreateAccumulatedResult(double[] accumulatedFlsResultData) =>
        new (accumulatedFlsResultData);
}

public class FatigueResultAdministratorElement(IFatigueLimitStateReader fatigueLimitStateReader)
    : FatigueResultAdministratorBase<ElementWithResults>(fatigueLimitStateReader)
{
    public override void ReadResultsAndAggregateWith(Dictionary<int, ElementWithResults> initialResults, double occurrenceFactor)
    {
        // Precondition: the reader must implement IFatigueLimitStateReaderScreening, or the
        // null-forgiving access in the loop below throws.
        var screeningResult = FatigueLimitStateReader as IFatigueLimitStateReaderScreening;

        foreach (var fatigueDamageResult in screeningResult!.FatigueDamageResult)
        {
            var checkpointId = fatigueDamageResult.Value.CheckPointId;

            // A damage result whose checkpoint id has no element in the screening model is skipped
            // without error.
            if (!screeningResult.Elements.TryGetValue(checkpointId, out var element))
            {
                continue;
            }

            var fatigueLimitStateResult = FatigueLimitStateResultFactory.Create(occurrenceFactor, fatigueDamageResult.Value, element);
            AddElementResult(initialResults, fatigueLimitStateResult);
        }
    }

    /// <summary>
    /// A first sighting of a checkpoint id creates the entry with a single result; later sightings
    /// go through the merge.
    /// </summary>
    private static void AddElementResult(Dictionary<int, ElementWithResults> results, IFatigueLimitStateResultElement fatigueLimitStateResult)
    {
        if (!results.ContainsKey(fatigueLimitStateResult.CheckPointId))
        {
            results.Add(fatigueLimitStateResult.CheckPointId, CreateElement(fatigueLimitStateResult));
            return;
        }

        MergeElementResults(results, fatigueLimitStateResult);
    }

    private static void MergeElementResults(Dictionary<int, ElementWithResults> results, IFatigueLimitStateResultElement fatigueLimitStateResult)
    {
        // The index is -1 when no match is found, and it is used only on the matched branch.
        var (resultExistsForResultCaseId, elementResultCaseIndex) = FindAndMatchResultCaseId(results, fatigueLimitStateResult);
        var element = results[fatigueLimitStateResult.CheckPointId];

        if (resultExistsForResultCaseId)
        {
            // Replacing at the found index keeps the list order and avoids a duplicate result case
            // id.
            var fls = GetFlsResult(fatigueLimitStateResult, element, elementResultCaseIndex);
            element.FatigueLimitStateResults[elementResultCaseIndex] = CreateElementResult(fls);
        }
        else
        {
            element.FatigueLimitStateResults.Add(CreateElementResult(fatigueLimitStateResult));
        }
    }

    /// <summary>
    /// The node numbers come from the incoming result, while the stored accumulated data is copied
    /// to an array before being passed to the factory.
    /// </summary>
    private static IFatigueLimitStateResultElement GetFlsResult(IFatigueLimitStateResultDefinition fatigueLimitStateResult, ElementWithResults element, int elementResultCaseIndex)
    {
        var existAccData = element.FatigueLimitStateResults[elementResultCaseIndex].AccumulatedFlsResultData.ToArray();
        return FatigueLimitStateResultFactory.Create(CreateAccumulatedResult(fatigueLimitStateResult.AccumulatedFlsResultData), existAccData, fatigueLimitStateResult.NodeNumbers);
    }

    /// <summary>
    /// Linear scan that returns the position of the first result whose case id matches. The
    /// checkpoint id must already be in the dictionary, because the indexer throws otherwise.
    /// </summary>
    private static (bool resultCaseIdExists, int elementResultCaseIndex)FindAndMatchResultCaseId(Dictionary<int, ElementWithResults> elementResults, IFatigueLimitStateResultDefinition fatigueLimitStateResult)
    {
        var elementResultCaseIndex = 0;
        foreach (var result in elementResults[fatigueLimitStateResult.CheckPointId].FatigueLimitStateResults)
        {
            if (result.ResultCaseId == fatigueLimitStateResult.ResultCaseId)
            {
                return (true, elementResultCaseIndex);
            }

            elementResultCaseIndex += 1;
        }

        return (false, -1);
    }

    /// <summary>
    /// The Element takes its id, element id, name and side from the first result seen for that
    /// checkpoint; later merges never change them.
    /// </summary>
    private static ElementWithResults CreateElement(IFatigueLimitStateResultElement fatigueLimitStateResult) => new()
    {
        Checkpoint = new Element()
        {
            Id = fatigueLimitStateResult.CheckPointId,
            ElementId = fatigueLimitStateResult.ElementId,
            ElementName = fatigueLimitStateResult.CheckPointName,
            Side = fatigueLimitStateResult.Side
        },
        FatigueLimitStateResults = [CreateElementResult(fatigueLimitStateResult)]
    };

    /// <summary>
    /// ToList copies the accumulated data, so the stored result does not share the source's
    /// collection.
    /// </summary>
    private static FlsResult<ElementDamage> CreateElementResult(IFatigueLimitStateResultElement fatigueLimitStateResult) => new ()
    {
        ResultCaseId = fatigueLimitStateResult.ResultCaseId,
        AccumulatedFlsResultData = fatigueLimitStateResult.AccumulatedFlsResultData.ToList(),
        Damage = GetElementDamage(fatigueLimitStateResult)
    };

    /// <summary>
    /// Splits the per-point maxima into lower and upper halves by position. For example, sorted
    /// points 1..4 with damages d1..d4 give {Lower=d1, Upper=d3} and {Lower=d2, Upper=d4}. No
    /// points gives an empty list.
    /// </summary>
    internal static List<ElementDamage> GetElementDamage(IFatigueLimitStateResultElement fatigueLimitStateResult)
    {
        var elementDamageResultHighestDamagePerResultPointNumber = ElementDamageResultWithHighestDamagePerResultPointNumber(fatigueLimitStateResult);

        var completeResultPairCount = elementDamageResultHighestDamagePerResultPointNumber.Count;

        // An odd number of points cannot be split into lower/upper pairs, so the element gets no
        // damage entries.
        if (completeResultPairCount % 2 != 0)
        {
            return [];
        }

        var numberOfPointsHalf = completeResultPairCount / 2;

        var result = new ElementDamage[numberOfPointsHalf];

        // Each iteration writes only its own slot of the array, so the parallel loop needs no
        // locking.
        Parallel.For(0, numberOfPointsHalf, i =>
        {
            result[i] = new ElementDamage
            {
                DamageLower = elementDamageResultHighestDamagePerResultPointNumber[i].Damage,
                DamageUpper = elementDamageResultHighestDamagePerResultPointNumber[i+numberOfPointsHalf].Damage
            };
        });

        return result.ToList();
    }

    /// <summary>
    /// Groups the damage records by result point number and keeps the largest first damage
    /// component, sorted by point number. For example, point 1 with damages 0.2 and 0.5 gives (1,
    /// 0.5).
    /// </summary>
    internal static List<(int ResultPointNumber, double Damage)> ElementDamageResultWithHighestDamagePerResultPointNumber(IFatigueLimitStateResultElement fatigueLimitStateResult)
    {
        // Throws before any grouping result is built when the data has the wrong shape.
        MakeSureThatFileHasCorrectFormat(fatigueLimitStateResult);

        return fatigueLimitStateResult.ElementDamageResults
            .GroupBy(result => result.ResultPointNumber)
            .Select(group => (group.Key, group.Max(result => result.Damage[0]))).OrderBy(x => x.Key).ToList();
    }

    internal static void MakeSureThatFileHasCorrectFormat(IFatigueLimitStateResultElement fatigueLimitStateResult)
    {
        // Every result point must appear in at least two records, and one point with a single
        // record fails the whole element.
        if (fatigueLimitStateResult.ElementDamageResults.GroupBy(result => result.ResultPointNumber).Any(group => group.Count() < 2))
        {
            throw new InvalidOperationException("Result file created with Sesam Core older than V4.1.0. " +
                                                "These results will not be counted.");
        }
    }
}


public class FatigueResultAdministratorHotSpot(IFatigueLimitStateReader fatigueLimitStateReader)
    : FatigueResultAdministratorBase<HotSpotWithResults>(fatigueLimitStateReader)
{
    /// <summary>
    /// The hot spot name is looked up by the secondary index of the result key and trimmed. A
    /// placeholder is used when no name exists, and the occurrence factor goes to the factory.
    /// </summary>
    public override void ReadResultsAndAggregateWith(Dictionary<int, HotSpotWithResults> damageResults, double occurrenceFactor)
    {
        foreach (var pair in FatigueLimitStateReader.FatigueDamageResult)
        {
            var hotSpotName = FatigueLimitStateReader.HotSpotNames
                .TryGetValue(SifIndexFactory.Create(pair.Key.SecndIndex), out var textRef)
                ? textRef.Gsname.Trim()
                : "*** No name found ***";

            var fatigueLimitStateResult = FatigueLimitStateResultFactory.Create(occurrenceFactor, pair.Value, hotSpotName);
            AddHotSpotResult(damageResults, fatigueLimitStateResult, hotSpotName);
        }
    }

    /// <summary>
    /// checkPointName is used only when merging, since a new entry takes its name from the result's
    /// HotSpotName.
    /// </summary>
    internal static void AddHotSpotResult(Dictionary<int, HotSpotWithResults> fatigueResults, IFatigueLimitStateResult hotSpotFatigueResult, string checkPointName)
    {
        if (!fatigueResults.ContainsKey(hotSpotFatigueResult.CheckPointId))
        {
            fatigueResults.Add(hotSpotFatigueResult.CheckPointId, CreateHotSpot(hotSpotFatigueResult));
            return;
        }

        MergeHotSpotResults(fatigueResults, hotSpotFatigueResult, checkPointName);
    }

    private static void MergeHotSpotResults(Dictionary<int, HotSpotWithResults> fatigueResults, IFatigueLimitStateResult fatigueLimitStateResult, string checkPointName)
    {
        var (resultExistsForResultCaseId, hotSpotResultCaseIndex) = FindAndMatchResultCaseId(fatigueResults, fatigueLimitStateResult);
        var hotSpot = fatigueResults[fatigueLimitStateResult.CheckPointId];

        if (resultExistsForResultCaseId)
        {
            var fls = GetFlsResult(fatigueLimitStateResult, checkPointName, hotSpot, hotSpotResultCaseIndex);
            hotSpot.FatigueLimitStateResults[hotSpotResultCaseIndex] = CreateHotSpotResult(fls);
        }
        else
        {
            hotSpot.FatigueLimitStateResults.Add(CreateHotSpotResult(fatigueLimitStateResult));
        }
    }

    /// <summary>
    /// The rebuilt result gets the name passed in and the stored accumulated data copied to an
    /// array.
    /// </summary>
    private static IFatigueLimitStateResult GetFlsResult(IFatigueLimitStateResultDefinition fatigueLimitStateResult, string checkPointName, HotSpotWithResults hotSpot, int hotSpotResultCaseIndex)
    {
        var existAccData = hotSpot.FatigueLimitStateResults[hotSpotResultCaseIndex].AccumulatedFlsResultData.ToArray();
        return FatigueLimitStateResultFactory.Create(CreateAccumulatedResult(fatigueLimitStateResult.AccumulatedFlsResultData), existAccData, checkPointName);
    }

    /// <summary>
    /// Same first-match linear scan as the element version, returning -1 when the result case id is
    /// absent.
    /// </summary>
    private static (bool resultCaseIdExists, int hotSpotResultCaseIndex) FindAndMatchResultCaseId(Dictionary<int, HotSpotWithResults> elementResults, IFatigueLimitStateResultDefinition fatigueLimitStateResult)
    {
        var hotSpotResultCaseIndex = 0;
        foreach (var result in elementResults[fatigueLimitStateResult.CheckPointId].FatigueLimitStateResults)
        {
            if (result.ResultCaseId == fatigueLimitStateResult.ResultCaseId)
            {
                return (true, hotSpotResultCaseIndex);
            }

            hotSpotResultCaseIndex += 1;
        }

        return (false, -1);
    }

    /// <summary>
    /// The checkpoint id, name and side are fixed by the first result for that hot spot.
    /// </summary>
    private static HotSpotWithResults CreateHotSpot(IFatigueLimitStateResult fatigueLimitStateResult) => new()
    {
        Checkpoint = new HotSpot()
        {
            Id = fatigueLimitStateResult.CheckPointId,
            HotSpotName = fatigueLimitStateResult.HotSpotName,
            Side = fatigueLimitStateResult.Side
        },
        FatigueLimitStateResults = [CreateHotSpotResult(fatigueLimitStateResult)]
    };

    /// <summary>
    /// Each hot spot result holds exactly one HotSpotDamage, which carries the upper/lower and
    /// normal/parallel maxima plus the side damages.
    /// </summary>
    private static FlsResult<HotSpotDamage> CreateHotSpotResult(IFatigueLimitStateResult fatigueLimitStateResult) => new()
        {
            ResultCaseId = fatigueLimitStateResult.ResultCaseId,
            Damage = [
                new HotSpotDamage()
                {
                    MaxDamageNormalUpper = fatigueLimitStateResult.MaxDamageNormalUpper,
                    MaxDamageNormalLower = fatigueLimitStateResult.MaxDamageNormalLower,
                    MaxDamageParallelUpper = fatigueLimitStateResult.MaxDamageParallelUpper,
                    MaxDamageParallelLower = fatigueLimitStateResult.MaxDamageParallelLower,
                    SideDamageNormal = fatigueLimitStateResult.SideDamageNormal,
                    SideDamageParallel = fatigueLimitStateResult.SideDamageParallel
                }
            ],
            AccumulatedFlsResultData = fatigueLimitStateResult.AccumulatedFlsResultData.ToList(),
        };
}

#endregion

#region FatigueResultAdministratorFactory

/// <summary>
/// The overload is chosen by whether a screening JSON model is supplied: with it the element
/// administrator is built, and without it the hot spot one.
/// </summary>
public static class FatigueResultAdministratorFactory
{
    public static IFatigueResultAdministrator<ElementWithResults> Create(
        FileInfo fileInfoScreeningResultSin,
        SifScreeningModelJson jsonModel,
        string userFolder,
        string inputFolder) => new FatigueResultAdministratorElement(
            FatigueLimitStateReaderFactory.Create(fileInfoScreeningResultSin, jsonModel, userFolder, inputFolder));

    public static IFatigueResultAdministrator<HotSpotWithResults> Create(
        FileInfo fileInfoHotSpotResultSin,
        string userFolder,
        string inputFolder) => new FatigueResultAdministratorHotSpot(
            FatigueLimitStateReaderFactory.Create(fileInfoHotSpotResultSin, userFolder, inputFolder));
}

#endregion

#region Result

/// <summary>
/// One fatigue limit state result for a single result case id, holding its damage entries and
/// accumulated data.
/// </summary>
public class FlsResult<TDamageData> where TDamageData : ISesamDamageData
{
    public int ResultCaseId { get; init; }
    /// <summary>
    /// Declared non-null but left unset by default, so creators must assign both lists, as the
    /// administrators' create methods do.
    /// </summary>
    public List<TDamageData> Damage { get; init; } = null!;
    public List<double> AccumulatedFlsResultData { get; init; } = null!;
}

#endregion
