/*
 * Converts length, force, stress and temperature difference quantities into plain doubles in
 * target units. It reads those units once from a settings object at construction. Each Convert
 * method calls ConvertTo on the given quantity with its own stored unit. The result carries no
 * unit, so callers must know which unit the settings chose.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public class UnitAdapterQuantityTypes : IUnitAdapter
    {
        private readonly QuantityTypes.Length _lengthUnit;
        private readonly QuantityTypes.Force_ _forceUnit;
        private readonly QuantityTypes.Stress_ _stressUnit;
        private readonly QuantityTypes.TemperatureDifference _temperatureDifferenceUnit;

        /// <summary>
        /// All four units are copied into readonly fields here. The settings object itself is not
        /// kept.
        /// </summary>
        public UnitAdapterQuantityTypes( ISettingQuantityTypes settingQuantityTypes )
        {
            _lengthUnit = settingQuantityTypes.Length;
            _forceUnit = settingQuantityTypes.Force;
            _stressUnit = settingQuantityTypes.Stress;
            _temperatureDifferenceUnit = settingQuantityTypes.TemperatureDifference;
        }
        /// <summary>
        /// The returned value is expressed in _lengthUnit. The other three methods follow the same
        /// pattern with their own stored unit.
        /// </summary>
        public double ConvertLength( QuantityTypes.Length length )
        {
            return length.ConvertTo( _lengthUnit );
        }
        public double ConvertForce( QuantityTypes.Force_ force )
        {
            return force.ConvertTo( _forceUnit );
        }
        public double ConvertStress( QuantityTypes.Stress_ stress )
        {
            return stress.ConvertTo( _stressUnit );
        }
        public double ConvertTemperatureDifference( QuantityTypes.TemperatureDifference temperatureDifference )
        {
            return temperatureDifference.ConvertTo( _temperatureDifferenceUnit );
        }

    }
}
