using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Aggregates directional damage across result points within a hotspot model.
/// </summary>
/// <remarks>
/// For each result point, the P1, P2 and effective sectors are inspected. The largest damage
/// among the eligible sectors is kept for each of the two directional groups, together with the
/// associated stress value and angle. Every accepted result point contributes one entry to each
/// result list.
/// </remarks>
public sealed class SectorDamageAggregator : ISectorDamageAggregator
{
    /// <summary>
    /// The damage arrays hold three consecutive entries per result point, so result point k uses
    /// indices 3k, 3k+1 and 3k+2.
    /// </summary>
    private const int EntriesPerResultPoint = 3; // P1, P2 and effective sector per result point

    /// <summary>
    /// Per hotspot, picks for every result point the sector with the maximal damage in each
    /// directional group and returns the per-result-point lists together with the angles of the
    /// largest damage over all result points.
    /// </summary>
    /// <param name="hotSpotModelId"> Model identifier pair. </param>
    /// <param name="acceptedClassifications"> Result-point id → principal-stress classification. </param>
    /// <param name="allResultPointKeys"> List of result-point ids corresponding to the per-element damage array indices. </param>
    /// <param name="damagePerCurve"> Per-sector damage arrays keyed by (institution, name) → (resultPointId → double[]). </param>
    /// <param name="lengthOfTimeHistory"> Length of the time history used to normalise the damage. </param>
    public SectorDamageAggregationResult Aggregate(
        (int, int) hotSpotModelId,
        SortedDictionary<int, IDamageClassificationAnalysis> acceptedClassifications,
        List<int> allResultPointKeys,
        Dictionary<(string Institution, string Name), List<(int ResultPointId, double[] DamageLevel)>> damagePerCurve,
        double lengthOfTimeHistory)
    {
        // damagePerCurve: (institution, name) → (resultPointId → double[])
        var damagePerDamageCurve = damagePerCurve.ToDictionary(
            kvp => kvp.Key,
            kvp => kvp.Value.ToDictionary(d => d.ResultPointId, d => d.DamageLevel));

        var perResultPoint = new List<IFatigueDamageResult>();
        var perResultPointFatigueLife = new List<IFatigueDamageResult>();

        // The two angles start at different defaults, 0 and 45 degrees, and keep those values when
        // no positive damage is found.
        var aggregatedAngle = 0.0;
        var elementDamage = 0.0;
        var aggregatedFatigueLifeAngle = 45.0;
        var elementFatigueLife = 0.0;

        var numberOfTimeStepsInTimeHistory = 0;

        foreach (var (checkPointKey, analysis) in acceptedClassifications)
        {
            // This counter is in fact the 1-based position of the result point among the accepted
            // classifications, and it is used as the entry id.
            numberOfTimeStepsInTimeHistory++;

            // IndexOf returns -1 for an id that is not in the list, which would give negative
            // array indices, so every accepted id must appear in allResultPointKeys.
            var rpIndexInAll = allResultPointKeys.IndexOf(checkPointKey);

            var parDamage = 0.0;
            var parStress = 0.0;
            var dominantAngle = analysis.DominantAngleDeg;
            var perpDamage = 0.0;
            var perpStress = 0.0;
            var orthogonalAngle = analysis.OrthogonalAngleDeg;

            for (var i = 0; i < EntriesPerResultPoint; i++)
            {
                var arrayIndex = rpIndexInAll * EntriesPerResultPoint + i;
                var sectorKey = i switch
                {
                    1 => (analysis.SelectedSectorP2.Institution, analysis.SelectedSectorP2.Name),
                    2 => (analysis.SelectedSectorEff.Institution, analysis.SelectedSectorEff.Name),
                    _ => (analysis.SelectedSectorP1.Institution, analysis.SelectedSectorP1.Name)
                };
                // The lookup throws KeyNotFoundException when a selected sector curve or array
                // index is missing from damagePerCurve.
                var damageLevels = damagePerDamageCurve[sectorKey][arrayIndex];

                // Damage values should never be negative.
                if (damageLevels[0] < 0)
                {
                    throw new ApplicationException(
                        $"Hot spot ({hotSpotModelId.Item1}, {hotSpotModelId.Item2}), RP {checkPointKey}, " +
                        $"component {i}: negative damage {damageLevels[0]}.");
                }

                // Damage is divided by the time-history length; a length of zero gives infinity,
                // or NaN when the damage is also zero.
                var damage = damageLevels[0] / lengthOfTimeHistory;

                // Determine kind and metadata.
                var (isPar, isPerp, sectorAngle) = i switch
                {
                    2 => (true, false, 0.0), // Effective: always eligible, no angle
                    1 => (analysis.IsPerpP2, analysis.IsParP2, analysis.OrthogonalAngleDeg), // P2
                    _ => (analysis.IsPerpP1, analysis.IsParP1, analysis.DominantAngleDeg) // P1 (default)
                };

                // The strict > keeps the earlier sector on ties, and zero damage never replaces
                // the initial values.
                if (isPar && damage > parDamage)
                {
                    parDamage = damage;
                    parStress = damageLevels[1];
                    dominantAngle = sectorAngle;
                }
                if (isPerp && damage > perpDamage)
                {
                    perpDamage = damage;
                    perpStress = damageLevels[1];
                    orthogonalAngle = sectorAngle;
                }
            }

            // `ParDamage` is the largest directional-sector damage associated with the dominant direction, `PerpDamage` for the orthogonal direction.
            perResultPoint.Add(FatigueDamageResultFactory.Create(numberOfTimeStepsInTimeHistory, parDamage, parStress));
            // The orthogonal-direction damage is stored in the list named for fatigue life.
            perResultPointFatigueLife.Add(FatigueDamageResultFactory.Create(numberOfTimeStepsInTimeHistory, perpDamage, perpStress));

            // Only the angles of the element-wide maxima are returned; the maximum damage values
            // themselves are not part of the result.
            if (parDamage > elementDamage)
            {
                elementDamage = parDamage;
                aggregatedAngle = dominantAngle;
            }

            if (perpDamage > elementFatigueLife)
            {
                elementFatigueLife = perpDamage;
                aggregatedFatigueLifeAngle = orthogonalAngle;
            }
        }

        return new SectorDamageAggregationResult(
            perResultPoint,
            perResultPointFatigueLife,
            aggregatedAngle,
            aggregatedFatigueLifeAngle
        );
    }
}
