using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// The units (length, force, stress, temperature difference) of a run.
    /// </summary>
    public interface ISettingQuantityTypes
    {
        QuantityTypes.Length Length { get; }
        QuantityTypes.Force_ Force { get; }
        QuantityTypes.Stress_ Stress { get; }
        QuantityTypes.TemperatureDifference TemperatureDifference { get; }
    }
}
