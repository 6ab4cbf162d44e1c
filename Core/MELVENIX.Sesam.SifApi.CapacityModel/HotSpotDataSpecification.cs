/*
 * Ties a check point id to an internal and an external hot spot record. Both are copied as struct
 * values, but their lists stay shared.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public struct HotSpotDataSpecification
    {
        public HotSpotDataSpecification(int checkPointId, HotSpotData hotSpotDataInternal, HotSpotData hotSpotDataExternal)
        {
            CheckPointId = checkPointId;
            HotSpotDataInternal = hotSpotDataInternal;
            HotSpotDataExternal = hotSpotDataExternal;
        }

        public int CheckPointId { get; }

        public HotSpotData HotSpotDataInternal { get; }

        public HotSpotData HotSpotDataExternal { get; }
    }
}
