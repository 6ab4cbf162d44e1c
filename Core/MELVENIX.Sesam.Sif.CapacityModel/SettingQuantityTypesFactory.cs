using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Create a new instance of type ISettingQuantityTypes
/// </summary>
public class SettingQuantityTypesFactory
{
    /// <summary>
    /// Creates a new SettingQuantityTypes object; default constructor
    /// </summary>
    /// <returns> Return ISettingQuantityTypes object</returns>
    public static ISettingQuantityTypes Create()
    {
        // The defaults are SI base units, so a conversion factor of 1 applies throughout.
        return new SettingQuantityTypes();
    }

    /// <summary>
    /// Creates a new SettingQuantityTypes object; constructor with the input Units type with the length, force and temperature conversion factors from the Sesam model file.
    /// </summary>
    /// <param name="units"> The length, force and temperature conversion factors from the Sesam model file. </param>
    /// <returns> Return ISettingQuantityTypes object</returns>
    public static ISettingQuantityTypes Create(Units units)
    {
        // This calls the obsolete constructor, which throws ArgumentException when the absolute
        // length factor is at or below 1e-6.
        return new SettingQuantityTypes(units);
    }

    /// <summary>
    /// Creates a new SettingQuantityTypes object; constructor with the input SetUnits type with the length, force and temperature conversion factors from the Sesam model file.
    /// </summary>
    /// <param name="modelUnits"> The length, force and temperature conversion factors from the Sesam model file. </param>
    /// <returns> Return ISettingQuantityTypes object</returns>
    public static ISettingQuantityTypes Create(IModelUnits modelUnits)
    {
        // This throws ArgumentException when the absolute LengthConversionFactor is at or below
        // 1e-6.
        return new SettingQuantityTypes(modelUnits);
    }
}
