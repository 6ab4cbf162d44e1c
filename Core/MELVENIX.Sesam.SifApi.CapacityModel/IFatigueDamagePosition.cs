using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// One result position of an element with its hot spots, keyed by hot spot number.
    /// </summary>
    public interface IFatigueDamagePosition
    {
        SortedDictionary<int, IFatigueDamageHotSpot> ListDamageHotSpots { get; set; }
        int Iname { get; set; }
        string Name { get; set; }
        double MemberPosition { get; set; }
        double BeamPosition { get; set; }
        string ScfCalculationRule { get; set; }
        string ScfComponentSideDefinition { get; set; }
    }
}
