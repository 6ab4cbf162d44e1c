using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Test interface for evaluating implementation of SesamCoreCheckPointStressCurveComputer
    /// </summary>
    public interface IFatigueCheckPointStressCurve
    {
        /// <summary>
        /// Maps the level stresses for each key onto the readout points listed in ResultPoints.
        /// </summary>
        SortedDictionary<int, List<double[]>> GetStressesAtReadOutPoints(SortedDictionary<int, List<double[]>> levelStresses);
        List<double> ResultPoints { get; }
    }
}
