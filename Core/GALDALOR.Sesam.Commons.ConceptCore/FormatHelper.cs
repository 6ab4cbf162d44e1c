/*
 * Formats a quantity as text for JavaScript or Python expressions. The value is converted to the
 * provider's display unit for its runtime type, then formatted with the given DoubleFormatter or
 * as G15. The unit symbol follows, shaped by a delegate for each language.
 */
using System;
using System.Globalization;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.Quantities;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public static class FormatHelper
    {
        public static string FormatJs(DoubleFormatter doubleFormatter, CultureInfo culture, IUnitProvider unitProvider, IQuantity quantity)
        {
            // A null symbol becomes empty, so 2.5 gives "2.5 ", which the final Trim reduces to
            // "2.5".
            return FormatQuantity(doubleFormatter, culture, unitProvider, quantity, unitSymbol => $"{unitSymbol ?? ""}");
        }

        public static string FormatPython(DoubleFormatter doubleFormatter, CultureInfo culture, IUnitProvider unitProvider, IQuantity quantity)
        {
            // For 2.5 with symbol m this yields "2.5 * Unit('m')".
            return FormatQuantity(doubleFormatter, culture, unitProvider, quantity, unitSymbol => $"* Unit('{unitSymbol}')");
        }

        private static string FormatQuantity(DoubleFormatter doubleFormatter, CultureInfo culture, IUnitProvider unitProvider, IQuantity quantity,   Func<string, string> unitFormatter)
        {
            // NaN and the infinities return the culture's text for them with no unit and skip the
            // display-unit lookup.
            if (double.IsNaN(quantity.Value))
            {
                return double.NaN.ToString(culture);
            }

            if (double.IsPositiveInfinity(quantity.Value))
            {
                return double.PositiveInfinity.ToString(culture);
            }

            if (double.IsNegativeInfinity(quantity.Value))
            {
                return double.NegativeInfinity.ToString(culture);
            }

            // Returns null when the provider has no display unit for the quantity's type.
            if (!unitProvider.TryGetDisplayUnit(quantity.GetType(), out var unit, out var unitSymbol))
            {
                return null;
            }

            var converted = quantity.ConvertTo(unit);

            var formatted = doubleFormatter != null
                ? doubleFormatter.Format(culture, converted)
                : converted.ToString("G15", culture);
            
            return $"{formatted} {unitFormatter(unitSymbol)}".Trim();
        }
    }
}
