/*
 * Picks which stored per-side damage maximum becomes the reported Damage of each result for one
 * checkpoint. The choice depends on the report type, the chosen plate side and, for
 * multi-direction hot spots, the dominating damage type. FatigueDamageResultModel carries one row
 * of a floating fatigue report, and its DisplayName attributes supply the column headings that the
 * report writer looks up by property name. Rows from FloatingResultsConverter.FromIFatigueResult
 * arrive with Damage at zero and the four per-side maxima filled, which is the input this
 * selection reads.
 */
using System.ComponentModel;
using MELVENIX.Sesam.Results.Floating.Core;
using MELVENIX.Sesam.Results.Floating.Helpers;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.Wind.DamageResults.Floating;

namespace MELVENIX.Sesam.Wind.DamageResults.Floating
{
    public static class DetailedFloatingResultsProvider
    {
        public static IEnumerable<FatigueDamageResultModel> PrepareDetailedResults(IEnumerable<FatigueDamageResultModel> allResults, FloatingFlsReportType? floatingFlsReportType, int checkpointId, SesamFatigueCheckPointSide plateSide, DamageType? dominatingDamageType = null)
        {
            // The checkpoint filter is materialised once, but each Select below is lazy. The rows
            // are the caller's own objects, and they are overwritten in place each time the
            // returned sequence is enumerated, not when this method returns.
            var results = allResults.Where(g => g.CheckpointId == checkpointId).ToList();
            // Multi-direction checkpoints choose between the normal and parallel maxima. Any
            // dominating type other than Perpendicular, including null, takes the parallel value.
            if (floatingFlsReportType is FloatingFlsReportType.HotSpotMultiDirectional)
            {
                return results.Select(d =>
                {
                    // Both reads the upper-side values, the same as UpperSide. A side outside the
                    // three named ones keeps whatever Damage the row already had. Example:
                    // LowerSide with Perpendicular gives MaxDamageNormalLower, and LowerSide with
                    // null gives MaxDamageParallelLower.
                    d.Damage = plateSide switch
                    {
                        SesamFatigueCheckPointSide.Both => dominatingDamageType == DamageType.Perpendicular ? d.MaxDamageNormalUpper : d.MaxDamageParallelUpper,
                        SesamFatigueCheckPointSide.LowerSide => dominatingDamageType == DamageType.Perpendicular ? d.MaxDamageNormalLower : d.MaxDamageParallelLower,
                        SesamFatigueCheckPointSide.UpperSide => dominatingDamageType == DamageType.Perpendicular ? d.MaxDamageNormalUpper : d.MaxDamageParallelUpper,
                        _ => d.Damage
                    };
                    // PlateSide holds the name of the requested side, not of the side the value
                    // was read from, so Both is reported as Both although the upper value is used.
                    d.PlateSide = CheckpointSideHelper.GetFatigueCheckPointSideName(plateSide);
                    d.DominatingDamageType = dominatingDamageType;
                    return d;
                });
            }

            // These report types read only the normal maxima. DominatingDamageType is left as it
            // already was on the row.
            if (floatingFlsReportType is FloatingFlsReportType.ElementScreening or FloatingFlsReportType.HotSpotPlate)
            {
                return results.Select(d =>
                {
                    d.Damage = plateSide switch
                    {
                        SesamFatigueCheckPointSide.Both => d.MaxDamageNormalUpper,
                        SesamFatigueCheckPointSide.LowerSide => d.MaxDamageNormalLower,
                        SesamFatigueCheckPointSide.UpperSide => d.MaxDamageNormalUpper,
                        _ => d.Damage
                    };
                    d.PlateSide = CheckpointSideHelper.GetFatigueCheckPointSideName(plateSide);
                    return d;
                });
            }

            // A null report type, or any type not handled above, gives an empty sequence instead
            // of throwing.
            return [];
        }
    }

    /// <summary>
    /// One row of the floating fatigue report. Properties without DisplayName, such as the two side
    /// names, get their own property name as heading through GetDisplayName. The upper and lower
    /// maxima share one heading text.
    /// </summary>
    public class FatigueDamageResultModel
    {
        [DisplayName("ID")] public string LoadCaseId { get; set; }
        [DisplayName("Name")] public string LoadCaseName { get; set; }
        [DisplayName("Checkpoint ID")] public int CheckpointId { get; set; }
        [DisplayName("Hot Spot Name")] public string HotspotName { get; set; }
        [DisplayName("Element Number")] public int ElementId { get; set; }
        [DisplayName("Plate Side")] public string PlateSide { get; set; }
        [DisplayName("Damage")] public double Damage { get; set; }
        [DisplayName("Files Folder")] public string OutputFilesFolder { get; set; }
        [DisplayName("Files Name")] public string OutputFilesName { get; set; }
        [DisplayName("Depth")] public double Depth { get; set; }
        [DisplayName("Start")] public double Start { get; set; }
        [DisplayName("Stop")] public double Stop { get; set; }
        [DisplayName("Occ./Prob.")] public double NumberOfOccurrences { get; set; }
        [DisplayName("Damage Perpendicular")] public double MaxDamageNormalUpper { get; set; }
        [DisplayName("Damage Perpendicular")] public double MaxDamageNormalLower { get; set; }
        [DisplayName("Damage Parallel")] public double MaxDamageParallelUpper { get; set; }
        [DisplayName("Damage Parallel")] public double MaxDamageParallelLower { get; set; }
        [DisplayName("Damage Sector")] public DamageType? DominatingDamageType { get; set; }
        public string? SideDamageNormal { get; set; }
        public string? SideDamageParallel { get; set; }

        /// <summary>
        /// Value equality over every property except SideDamageNormal and SideDamageParallel.
        /// Strings, ids and the dominating type must match exactly, while all nine doubles are
        /// compared through MathBasics.NearlyEqual with tolerance 1e-13.
        /// </summary>
        public override bool Equals(object? obj)
        {
            var result = obj is FatigueDamageResultModel other
                         && Equals(LoadCaseId, other.LoadCaseId)
                         && Equals(LoadCaseName, other.LoadCaseName)
                         && Equals(HotspotName, other.HotspotName)
                         && Equals(ElementId, other.ElementId)
                         && Equals(PlateSide, other.PlateSide)
                         && Equals(CheckpointId, other.CheckpointId)
                         && Equals(OutputFilesFolder, other.OutputFilesFolder)
                         && Equals(OutputFilesName, other.OutputFilesName)
                         && Equals(DominatingDamageType, other.DominatingDamageType)

                         && MathBasics.NearlyEqual(Depth, other.Depth, 1e-13)
                         && MathBasics.NearlyEqual(Start, other.Start, 1e-13)
                         && MathBasics.NearlyEqual(Stop, other.Stop, 1e-13)
                         && MathBasics.NearlyEqual(Damage, other.Damage, 1e-13)
                         && MathBasics.NearlyEqual(NumberOfOccurrences, other.NumberOfOccurrences, 1e-13)
                         && MathBasics.NearlyEqual(MaxDamageNormalUpper, other.MaxDamageNormalUpper, 1e-13)
                         && MathBasics.NearlyEqual(MaxDamageNormalLower, other.MaxDamageNormalLower, 1e-13)
                         && MathBasics.NearlyEqual(MaxDamageParallelUpper, other.MaxDamageParallelUpper, 1e-13)
                         && MathBasics.NearlyEqual(MaxDamageParallelLower, other.MaxDamageParallelLower, 1e-13);
            return result;
        }
    }
}
