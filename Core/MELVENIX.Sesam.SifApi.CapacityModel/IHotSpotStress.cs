using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// The effective hot-spot stress range of one method.
    /// </summary>
    public interface IHotSpotStress
    {
        double EffectiveStressRange { get; }
    }
}
