/*
 * Converts quantities to display strings and parses text back into quantity values for WPF
 * bindings, using UnitProvider.Default in both directions.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.Workbench.UI;

[ValueConversion(typeof(IQuantity), typeof(string))]
public class QuantityConverter : IValueConverter
{
    /// <summary>
    /// Passed to FormatHelper.FormatJs when no converter parameter is given.
    /// </summary>
    public DoubleFormatter DoubleFormatter { get; set; }

    /// <summary>
    /// Gets or sets the Source Type used for converting values back from any string representation to values
    /// </summary>
    /// <value>
    /// The source type.
    /// </value>
    /// <remarks>
    /// Necessary to use sub classes of binding target types as a binding target
    /// </remarks>
    public Type SourceType { get; set; }

    public object Convert(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        // Only non-null values bound to a string target are converted; with no parameter the value
        // must be an IQuantity, or the cast throws.
        if (value != null && targetType == typeof(string))
        {
            if (parameter == null) //Default formatting
            {
                string result = FormatHelper.FormatJs(DoubleFormatter, culture, UnitProvider.Default, (IQuantity)value);
                return result ?? DependencyProperty.UnsetValue;
            }
            string format = parameter.ToString();
            if (format == null)
            {
                return DependencyProperty.UnsetValue;
            }
            // A bare format such as "F2" is wrapped into "{0:F2}", while a parameter that already
            // contains a placeholder, like "{0:F2} m", is used unchanged.
            if (!format.Contains("{0"))
            {
                format = "{0:" + format + "}";
            }
            return string.Format(culture, format, value);
        }

        return DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType,
        object parameter, CultureInfo culture)
    {
        if (SourceType != null)
        {
            targetType = SourceType;
        }
        var nullableType = Nullable.GetUnderlyingType(targetType);

        var type = nullableType ?? targetType;

        if (typeof(IQuantity).IsAssignableFrom(type))
        {
            // Null or empty input gives null for a nullable quantity type; null for a non-nullable
            // type gives UnsetValue, and empty text falls through to parsing.
            if (value == null || string.Empty.Equals(value))
            {
                if (nullableType != null)
                {
                    return null;
                }
                if (value == null)
                {
                    return DependencyProperty.UnsetValue;
                }
            }

            string text = value.ToString();
            // Text that UnitProvider.Default cannot parse yields UnsetValue, as does any target
            // type that is not a quantity.
            if (UnitProvider.Default.TryParse(type, text, culture, out IQuantity quantity))
            {
                return quantity;
            }
        }
        return DependencyProperty.UnsetValue;
    }
}
