using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Sums the damage of the S-N curve sectors of a hot spot.
    /// </summary>
    public interface ISectorDamageAggregator
    {
        SectorDamageAggregationResult Aggregate( (int, int) hotSpotModelId, SortedDictionary<int, IDamageClassificationAnalysis> acceptedClassifications, List<int> allResultPointKeys, Dictionary<(string Institution, string Name), List<(int ResultPointId, double[] DamageLevel)>> damagePerCurve, double lengthOfTimeHistory);
    }
}
