using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.Graph;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Checks the element patch around a hot spot (boundary, start nodes, element levels) and records its findings as named diagnostics.
    /// </summary>
    public interface IFatigueModelVerifier
    {
        List<(string, int)> Diagnostics { get; }
        SortedDictionary<int, List<ElementLevelEntry>> ElementLevels { get; }
        SortedDictionary<int, Dictionary<int, Point>> NodeLevels { get; }
        IFatigueExtrapolateData FatigueExtrapolateData { get; }
        List<int>? StartNodes { get; }
        Adjacency? ElementNodeConnectivity { get; }
    }
}
