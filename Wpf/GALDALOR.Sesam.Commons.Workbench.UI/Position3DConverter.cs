/*
 * Converts a position to display text and back, using the binding culture in both directions so
 * edited text parses with the separators it was shown in.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  /// <summary>
  /// Same contract as the direction converter: text only in the culture given, and UnsetValue on
  /// invalid input.
  /// </summary>
  [ValueConversion(typeof(Commons.Quantities.Position3D), typeof(string))]
  public sealed class Position3DConverter : IValueConverter
  {

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Requesting any target type other than string gives UnsetValue even for a valid position.
      if (value is Commons.Quantities.Position3D vector && targetType == typeof(string))
        return vector.ToString(null, culture);

      return DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Unlike the vector converters, null here gives UnsetValue rather than null, so the source
      // is left unchanged.
      if (value == null)
        return DependencyProperty.UnsetValue;

      if (value is not string stringValue || string.IsNullOrEmpty(stringValue))
        return DependencyProperty.UnsetValue;

      try
      {
        return Commons.Quantities.Position3D.Parse(stringValue, culture);
      }
      catch
      {
        return DependencyProperty.UnsetValue;
      }
    }
  }
}
