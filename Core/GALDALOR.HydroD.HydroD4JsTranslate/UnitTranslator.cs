using QuantityTypes;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace GALDALOR.HydroD.HydroD4JsTranslate
{
    public class UnitTranslator
    {
        /// <summary>
        /// Translates a resource unit string from HydroD_4 to HydroD_5 notation.
        /// </summary>
        /// <param name="unit">Unit symbol from HydroD_4</param>
        /// <returns>Unit  symbol to be used in HydroD_5</returns>
        [SuppressMessage("Design", "S1871:Two branches in a conditional structure should not have exactly the same implementation", Justification = "<Pending>")]
        public static string Translate(string unit)
        {
            // The order of replacements matters: "Nsm" must be handled before "Ns", or "Nsm" would
            // become "N*sm". Replacements are plain substrings, so any "hr" inside a longer symbol
            // also becomes "h".
            return unit.Replace("°", "deg").Replace("Nm", "N*m").Replace("Knot", "knot").Replace("Kg", "kg").Replace("kgm", "kg*m").Replace("Nsm", "N*s*m").Replace("Ns", "N*s").Replace("hr", "h");
        }

        /// <summary>
        /// Converts angular frequency to degrees per second.
        /// </summary>
        /// <param name="dataInfo">Data in the format 'value unit'.</param>
        /// <returns> Converted data in the format 'value unit'/ input data.</returns>
        public static string ConvertAngularFrequencyToDegPerSecond(string dataInfo)
        {
            string translatedData = string.Empty; // default empty return
            // The input must hold a space, or indexing [1] throws. Any unit other than deg/s or
            // rad/s yields an empty string, as does an unparseable number.
            var perSecondValue = dataInfo.Split(" ", StringSplitOptions.None)[0];
            var perSecondUnit = dataInfo.Split(" ", StringSplitOptions.None)[1];
            if (double.TryParse(perSecondValue, CultureInfo.InvariantCulture, out var value))
            {
                switch (perSecondUnit)
                {
                    case "deg/s": // nothing to do here
                        translatedData = dataInfo;
                        break;
                    case "rad/s":
                        // Example: 1 rad/s gives 180/π, about 57.2958 deg/s.
                        value = (value * 180) / Math.PI; // converting to deg/s
                        translatedData = value.ToString(CultureInfo.InvariantCulture) + " deg/s";
                        break;
                }

            }
            return translatedData;
        }

        /// <summary>
        /// Converts the given data to the target unit.
        /// </summary>
        /// <param name="data">Data in the format 'value unit'.</param>
        /// <param name="targetUnit">Target unit.</param>
        /// <param name="type">Type of the data (e.g., typeof(Length), typeof(Force)).</param>
        /// <returns>Converted value in the target unit.</returns>
        public static double ConvertToTargetUnit(string data, string targetUnit, Type type)
        {
            // Ensure valid inputs
            string cleanedInput = data.Trim();
            // Only a single space may separate value and unit; "1.5  m" splits into three parts
            // and is rejected.
            string cleanedTarget = targetUnit.Trim();

            if (string.IsNullOrWhiteSpace(cleanedInput) || string.IsNullOrWhiteSpace(cleanedTarget) || type == null)
                throw new ArgumentException("Data, target unit, and type must be provided.");

            // Split value and source unit
            var parts = cleanedInput.Split(' ');
            if (parts.Length != 2)
                throw new ArgumentException($"Data must be in the format 'value unit'.");

            string unit = parts[1];
            // When the unit already matches the target, the unit is not looked up, so it need not
            // be known to UnitProvider.
            if (unit == cleanedTarget) return double.Parse(parts[0], CultureInfo.InvariantCulture); // No conversion needed

            // Resolve source unit
            if (!UnitProvider.Default.TryGetUnit(type, unit, out var sourceUnit))
                throw new ArgumentException("Invalid source unit: " + unit);

            // Resolve target unit
            if (!UnitProvider.Default.TryGetUnit(type, cleanedTarget, out var target))
                throw new ArgumentException("Invalid target unit: " + targetUnit);

            // Example: "2 km" with target "m" gives 2 × 1000 = 2000, provided UnitProvider knows
            // both symbols for the given type.
            return double.Parse(parts[0], CultureInfo.InvariantCulture) * sourceUnit.ConvertTo(target);
        }
    }
}
