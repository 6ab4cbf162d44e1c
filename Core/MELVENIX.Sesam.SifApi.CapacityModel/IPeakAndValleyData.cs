using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Turning points (peaks and valleys) of a stress history, with their indices and times.
    /// </summary>
    public interface IPeakAndValleyData
    {
        IPeakAndValleyInformation PeakAndValleyInformation { get; }
        List<double> PeaksAndValleys { get; }
        List<int> PeaksAndValleysIndex { get; }
        List<double> PeaksAndValleysTimes { get; }
        List<(int, double)> FirstAndSecondPoint { get; }
        void RemoveFirstPoint();
    }
}
