using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// The stress ranges of a rain-flow count with the turning points they run between.
    /// </summary>
    public interface IRainflowRanges
    {
        IPeakAndValleyInformation PeakAndValleyInformation { get; }
        int NumberOfRanges { get; }
        List<double> Ranges { get; }
        List<(int, int)> RangesIndex { get; }
        SortedDictionary<int, int> RangesIndexSetMarker { get; }
    }
}
