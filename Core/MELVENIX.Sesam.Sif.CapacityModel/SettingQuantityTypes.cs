using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel;


/// <summary>
/// Settings for use of standard QuantityTypes in unit converions
/// </summary>
public class SettingQuantityTypes : ISettingQuantityTypes
{
    // Smallest accepted absolute length conversion factor.
    private const double UnitDecisionTolerance = 1E-06;

    /// <summary>
    /// Default constructor
    /// </summary>
    public SettingQuantityTypes()
    {
        Length = QuantityTypes.Length.Metre;
        Force = QuantityTypes.Force_.Newton;
        Stress = QuantityTypes.Stress_.Pascal;
        TemperatureDifference = QuantityTypes.TemperatureDifference.Kelvin;
    }

    /// <summary>
    /// Constructor with input of Units
    /// </summary>
    /// <param name="units"> The length, force and temperature conversion factors from the Sesam model file.</param>
    [Obsolete]
    public SettingQuantityTypes(Units units)
    {
        // This constructor is obsolete; the IModelUnits overload does the same work.
        Length = units.Lenfac * QuantityTypes.Length.Metre;                           // (m)
        Force = units.Forfac * QuantityTypes.Force_.Newton;                           // (N)
        TemperatureDifference = units.Tempfac * QuantityTypes.TemperatureDifference.Kelvin;      // (K)

        // The length factor is checked before it is squared in the divisor; the three assignments
        // above have already run when this throws.
        if (Math.Abs(units.Lenfac) > UnitDecisionTolerance)
        {
            // Stress is force divided by length squared; for example, force factor 1000 and length
            // factor 0.001 give 1e9 Pa.
            var parameterValue = units.Forfac / (units.Lenfac * units.Lenfac);    // (Pa)

            Stress = parameterValue * QuantityTypes.Stress_.Pascal;
        }
        else
        {
            // The check is on the absolute value, so negative factors larger in size than the
            // tolerance pass even though the message mentions "less than".
            throw new ArgumentException("Units.Lenfac cannot be less than: " + UnitDecisionTolerance.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Constructor with input of SetUnits
    /// </summary>
    /// <param name="modelUnits"> Length, force and tempretature conversion factors to SI units"</param>
    public SettingQuantityTypes(IModelUnits modelUnits)
    {
        Length = modelUnits.LengthConversionFactor * QuantityTypes.Length.Metre;                           // (m)
        Force = modelUnits.ForceConversionFactor * QuantityTypes.Force_.Newton;                           // (N)
        TemperatureDifference = modelUnits.TemperatureDifferenceConversionFactor * QuantityTypes.TemperatureDifference.Kelvin;      // (K)

        // The guard prevents a division by zero or by a near-zero squared length.
        if (Math.Abs(modelUnits.LengthConversionFactor) > UnitDecisionTolerance)
        {
            // For example, force factor 1 and length factor 0.001 give 1e6, so one model stress
            // unit is 1 MPa.
            var parameterValue = modelUnits.ForceConversionFactor / (modelUnits.LengthConversionFactor * modelUnits.LengthConversionFactor);    // (Pa)

            Stress = parameterValue * QuantityTypes.Stress_.Pascal;
        }
        else
        {
            throw new ArgumentException("ModelUnits.LengthConversionFactor cannot be less than: " + UnitDecisionTolerance.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Length QuantityType 
    /// </summary>
    public QuantityTypes.Length Length { get; set; }

    /// <summary>
    /// Force QuantityType 
    /// </summary>
    public QuantityTypes.Force_ Force { get; set; }

    /// <summary>
    /// Stress QuantityType 
    /// </summary>
    public QuantityTypes.Stress_ Stress { get; set; }

    /// <summary>
    /// TemperatureDifference QuantityType 
    /// </summary>
    public QuantityTypes.TemperatureDifference TemperatureDifference { get; set; }
}
