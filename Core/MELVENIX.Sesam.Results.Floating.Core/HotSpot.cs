/*
 * Represents a named hot-spot fatigue check point with an Id and a side.
 */
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Results.Floating.Core
{
    public class HotSpot : ISesamCheckPoint
    {
        public int Id { get; init; }

        public SesamFatigueCheckPointSide Side { get; init; }

        public string HotSpotName { get; init; }
    }
}
