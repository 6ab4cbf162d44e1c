/*
 * Formats a Direction3D as culture-aware text and parses edited text back into one. Any input it
 * cannot handle yields UnsetValue, so the binding keeps its current value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  [ValueConversion(typeof(Commons.Quantities.Direction3D), typeof(string))]
  public sealed class Direction3DConverter : IValueConverter
  {

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Converts only when the target type is string; any other target type yields UnsetValue even
      // for a valid direction.
      if (value is Commons.Quantities.Direction3D vector && targetType == typeof(string))
        return vector.ToString(null, culture);

      return DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null)
        return DependencyProperty.UnsetValue;

      // Null, non-string and empty input all give UnsetValue before parsing is tried, and a failed
      // parse is caught the same way.
      if (value is not string stringValue || string.IsNullOrEmpty(stringValue))
        return DependencyProperty.UnsetValue;

      try
      {
        return Commons.Quantities.Direction3D.Parse(stringValue, culture);
      }
      catch
      {
        return DependencyProperty.UnsetValue;
      }
    }
  }
}
