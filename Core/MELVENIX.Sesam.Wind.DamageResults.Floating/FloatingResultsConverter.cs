/*
 * Turns the two result shapes of the floating fatigue library into the report row model. A
 * per-load-case result keeps its four per-side maxima and leaves Damage, PlateSide and
 * DominatingDamageType empty, to be chosen later by
 * DetailedFloatingResultsProvider.PrepareDetailedResults. An accumulated result already carries
 * the chosen damage, side and type, so it fills those and zeroes the maxima. Both take the load
 * case columns from SlimWaveWindCombination and the identifiers from the checkpoint.
 */
using MELVENIX.Sesam.Results.Floating.Helpers;
using MELVENIX.Sesam.Results.Floating.Accumulation;
using MELVENIX.Sesam.Results.Floating.Core;
using MELVENIX.Sesam.Wind.DamageResults.Floating;

namespace MELVENIX.Sesam.Wind.DamageResults.Floating
{
    public static class FloatingResultsConverter
    {
        public static FatigueDamageResultModel FromIFatigueResult(IFatigueResult<SlimWaveWindCombination> result)
        {
            return new FatigueDamageResultModel
            {
                CheckpointId = result.CheckPoint.Id,
                HotspotName = result.CheckPoint is HotSpot ? ((HotSpot)result.CheckPoint).HotSpotName : string.Empty,
                ElementId = result.CheckPoint is Element ? ((Element)result.CheckPoint).ElementId : 0,
                LoadCaseId = result.LoadCaseData.UniqueId,
                LoadCaseName = result.LoadCaseData.Name,
                OutputFilesFolder = result.LoadCaseData.OutputFolder,
                OutputFilesName = result.LoadCaseData.OutputFileName,
                Depth = result.LoadCaseData.Depth,
                Start = result.LoadCaseData.StartTime,
                Stop = result.LoadCaseData.EndTime,
                NumberOfOccurrences = result.LoadCaseData.NumberOfOccurrences,
                MaxDamageNormalUpper = result.FatigueData.MaxDamageNormalUpper,
                MaxDamageNormalLower = result.FatigueData.MaxDamageNormalLower,
                MaxDamageParallelUpper = result.FatigueData.MaxDamageParallelUpper ?? 0,
                MaxDamageParallelLower = result.FatigueData.MaxDamageParallelLower ?? 0,
                SideDamageNormal =
                    CheckpointSideHelper.GetFatigueCheckPointSideName(result.FatigueData.SideDamageNormal),
                SideDamageParallel =
                    CheckpointSideHelper.GetFatigueCheckPointSideName(result.FatigueData.SideDamageParallel),
                Damage = 0,
                DominatingDamageType = null,
                PlateSide = string.Empty
            };
        }

        public static FatigueDamageResultModel FromIAccumulatedResults(
            IAccumulatedResults<SlimWaveWindCombination> result)
        {
            return new FatigueDamageResultModel
            {
                CheckpointId = result.CheckPoint.Id,
                HotspotName = result.CheckPoint is HotSpot ? ((HotSpot)result.CheckPoint).HotSpotName : string.Empty,
                ElementId = result.CheckPoint is Element ? ((Element)result.CheckPoint).ElementId : 0,
                LoadCaseId = result.WorstLoadCase.UniqueId,
                LoadCaseName = result.WorstLoadCase.Name,
                OutputFilesFolder = result.WorstLoadCase.OutputFolder,
                OutputFilesName = result.WorstLoadCase.OutputFileName,
                Depth = result.WorstLoadCase.Depth,
                Start = result.WorstLoadCase.StartTime,
                Stop = result.WorstLoadCase.EndTime,
                NumberOfOccurrences = result.WorstLoadCase.NumberOfOccurrences,
                MaxDamageNormalUpper = 0,
                MaxDamageNormalLower = 0,
                MaxDamageParallelUpper = 0,
                MaxDamageParallelLower = 0,
                SideDamageNormal = string.Empty,
                SideDamageParallel = string.Empty,
                Damage = result.Fatigue.Damage,
                DominatingDamageType = result.Fatigue.DominatingDamageType,
                PlateSide = result.Fatigue.PlateSide
            };
        }
    }
}
