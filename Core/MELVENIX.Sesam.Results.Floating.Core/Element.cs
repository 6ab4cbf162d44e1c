/*
 * Represents a fatigue check point on a structural element, holding its own Id, a side, and the
 * element's numeric id and name.
 */
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Results.Floating.Core
{
    public class Element : ISesamCheckPoint
    {
        public int Id { get; init; }
        
        public SesamFatigueCheckPointSide Side { get; init; }

        public int ElementId { get; init; }

        public string ElementName { get; init; }
    }
}
