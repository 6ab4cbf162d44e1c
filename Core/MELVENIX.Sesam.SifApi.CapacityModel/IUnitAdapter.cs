/*
 * Converts QuantityTypes length, force, stress and temperature difference values into plain
 * doubles in the unit system of the implementation.
 */
using QuantityTypes;

namespace MELVENIX.Sesam.SifApi.CapacityModel;

public interface IUnitAdapter
{
    double ConvertLength(Length length);
    double ConvertForce(Force_ force);
    double ConvertStress(Stress_ stress);
    double ConvertTemperatureDifference(TemperatureDifference temperatureDifference);
}
