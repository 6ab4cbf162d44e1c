using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// The cycles (mean, range) a rain-flow count found, with the start and end turning point of each.
    /// </summary>
    public interface IRainflowCycleCount
    {
        IPeakAndValleyInformation PeakAndValleyInformation { get; }
        int NumberOfCycles { get; }
        List<(double, double)> Cycles { get; }
        List<(int, int)> CycleIndices { get; }
        List<List<double>> AssociatedRanges { get; }
    }
}
