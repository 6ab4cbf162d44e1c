/*
 * Collects element load arrays per result case in memory. Each store is appended to a list for its
 * element, so one element can hold several loads in a case, and a per-case count tracks how many
 * loads were stored. GetLoads throws NotSupportedException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
namespace MELVENIX.Sesam.Core.Sestra.API
{
    public class LoadMemoryCache : ILoadCache
    {
        public IDictionary<int, double[]> GetLoads(int resultCase, double conversionFactorForce, double conversionFactorLength)
        {
            throw new NotSupportedException();
        }

        public void StoreLoad(int internalElementId, int resultCase, double[] loads)
        {
            // The first load for a case creates its element map, and the first load for an element
            // creates that element's list.
            if (!elementToLoad.TryGetValue(resultCase, out var elementIdToLoads))
            {
                elementIdToLoads = new Dictionary<int, List<double[]>>();
                elementToLoad.TryAdd(resultCase, elementIdToLoads);
            }

            if (!elementIdToLoads.TryGetValue(internalElementId, out var elementLoads))
            {
                elementLoads = new List<double[]>();
                elementIdToLoads.TryAdd(internalElementId, elementLoads);
            }

            // Appends the caller's array by reference, so repeated loads for the same element are
            // all kept in order.
            elementLoads.Add(loads);

            // TryAdd returns false when the case already has a count, and that count is then
            // incremented. Example: the third store for case 5 leaves the count at 3.
            if (!numberOfElementLoadsForResultCase.TryAdd(resultCase, 1))
            {
                numberOfElementLoadsForResultCase[resultCase]++;
            }
        }

        private readonly ConcurrentDictionary<int, Dictionary<int, List<double[]>>>
            elementToLoad =
                new ConcurrentDictionary<int,
                    Dictionary<int, List<double[]>>>();

        private readonly ConcurrentDictionary<int, int> numberOfElementLoadsForResultCase =
            new ConcurrentDictionary<int, int>();

    }
}
