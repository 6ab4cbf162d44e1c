using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Extrapolates the stresses of the read-out points of a hot spot to the hot spot (and gives them at 0.5 t).
    /// </summary>
    public interface IFatigueExtrapolator
    {
        SortedDictionary<int, double[]> Extrapolate(SortedDictionary<int, List<double[]>> stressComponents, int numberOfStressComponents = 3);
        SortedDictionary<int, double[]> GetStressesAt05T(SortedDictionary<int, List<double[]>> stressComponents, int numberOfStressComponents = 3);
    }
}
