using System.Collections.Generic;
using System.Linq;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// The units of a model's values, one of each kind in the order length, force, temperature, time, mass and angle,
    /// each with the size of one model unit in it.
    /// </summary>
    public class OrderedModelSize : List<(double Value, Unit Unit)>
    {
        public List<Unit> Units => this.Select(q => q.Unit).ToList();

        /// <summary>The SI units, one model unit each.</summary>
        public static OrderedModelSize Create() => new OrderedModelSize
        {
            (1, LengthUnit.Meter), (1, ForceUnit.Newton), (1, TemperatureUnit.Kelvin), (1, TimeUnit.Second), (1, MassUnit.Kilogram), (1, AngleUnit.Radian),
        };
    }
}
