/*
 * Formats quantities and doubles as text for string targets and parses text back into double or
 * nullable double. DoubleFormatter sets the number display when present. Anything that cannot be
 * handled yields UnsetValue, so the binding keeps its value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI;

public class PossibleNumberConverter : IValueConverter
{
  public DoubleFormatter DoubleFormatter { get; set; }

  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    //this implements the converter to handle NULL and other non-convertible items in a convenient way!
    if (value == null || targetType != typeof(string)) return DependencyProperty.UnsetValue;
    // FormatJs may return null, which is mapped to UnsetValue rather than shown as empty text.
    if (value is QuantityTypes.IQuantity q)
      return FormatHelper.FormatJs(DoubleFormatter, culture, QuantityTypes.UnitProvider.Default, q) ?? DependencyProperty.UnsetValue;
    if (value is double d)
    {
      // Without a formatter, the culture's default double text is used.
      if (DoubleFormatter == null) return d.ToString(culture);
      return DoubleFormatter.Format(culture, d);
    }
    return value.ToString();
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
  {
    // For a double? target, underlyingType is double; for a plain double it is null. That
    // difference decides what empty input means below.
    var underlyingType = Nullable.GetUnderlyingType(targetType);
    var resultType = underlyingType ?? targetType;
    if (typeof(double).IsAssignableFrom(resultType))
    {
      if (string.IsNullOrEmpty((string)value))
      {
        // Empty text on a nullable target clears the value to null. On a plain double, null input
        // is rejected, while "" falls through to TryParse and fails, giving UnsetValue.
        if (underlyingType != null) return null;
        if (value == null) return DependencyProperty.UnsetValue;
      }
      string s = value.ToString();
      // NumberStyles.Number accepts signs, a decimal point and group separators but no exponent.
      // Under en-US, "1,234.5" parses to 1234.5, while "1e3" fails.
      var styles = NumberStyles.Number;
      double d;
      if (double.TryParse(s, styles, culture, out d))
        return d;
    }

    return DependencyProperty.UnsetValue;
  }
}
