using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// The S-N curves of one specification file, by institution and then by curve name.
    /// </summary>
    public interface ISnCurveSpecificationCreator
    {
        SortedDictionary<string, SortedDictionary<string, ISnCurveSpecification>> SnCurveSpecificationsSorted { get; }
    }
}
