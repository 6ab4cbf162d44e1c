/*
 * Builds a two-level index from result point id to principal stress component to the values
 * gathered for that pair, creating each missing level on first use. Each call appends one value,
 * so repeated calls for the same pair collect values in call order.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Shared helpers used by element-method strategies.
    /// </summary>
    public static class ElementMethodStrategyHelper
    {
        /// <summary>
        /// Groups a principal stress component value into the per-result-point bucket.
        /// </summary>
        public static void AddToList(
            int principalStressComponent,
            int resultPointId,
            List<double> principalStressValues,
            SortedDictionary<int, Dictionary<int, List<double>>> sortedList)
        {
            if (!sortedList.TryGetValue(resultPointId, out var resultPointIdList))
            {
                resultPointIdList = new Dictionary<int, List<double>>();
                sortedList.Add(resultPointId, resultPointIdList);
            }

            if (!resultPointIdList.TryGetValue(principalStressComponent, out var stressValues))
            {
                stressValues = new List<double>();
                resultPointIdList.Add(principalStressComponent, stressValues);
            }

            // If the component index is out of range for principalStressValues, this throws after
            // any missing buckets have already been added.
            stressValues.Add(principalStressValues[principalStressComponent]);
        }
    }
}
