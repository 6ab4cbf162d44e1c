/*
 * Groups a hot spot node number with lists of patch elements and start nodes. The lists are kept
 * by reference, and a default instance has null lists.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public struct HotSpotData
    {
        public HotSpotData(
            int hotSpotNodeNumber,
            List<int> hotSpotPatchElements,
            List<int> startNodeSet)
        {
            HotSpotNodeNumber = hotSpotNodeNumber;
            HotSpotPatchElements = hotSpotPatchElements;
            StartNodeSet = startNodeSet;
        }

        public int HotSpotNodeNumber { get; }

        public List<int> HotSpotPatchElements { get; }

        public List<int> StartNodeSet { get; }
    }
}
