/*
 * Turns a geometry vector into text in the binding culture and parses edited text back with that
 * same culture, so both directions agree on separators.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  /// <summary>
  /// The nullable cast throws on a non-Vector value. In ConvertBack, null gives null, while empty
  /// or unparseable text gives UnsetValue.
  /// </summary>
  [ValueConversion(typeof(OBBEBEX.One.Geometry.Vector), typeof(string))]
  public class OneVectorConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // A null value becomes a null nullable, so Convert returns null; the converter parameter is
      // ignored.
      var v = (OBBEBEX.One.Geometry.Vector?)value;
      return v?.ToString(culture);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null)
        return null;

      try
      {
        // A non-string value makes this cast throw, and the outer catch turns that into
        // UnsetValue.
        string stringValue = (string)value;
        if (!string.IsNullOrEmpty(stringValue))
        {
          try
          {
            return OBBEBEX.One.Geometry.Vector.Parse(stringValue, culture);
          }
          catch
          {
            return DependencyProperty.UnsetValue;
          }
        }
        return DependencyProperty.UnsetValue;
      }
      catch
      {
        return DependencyProperty.UnsetValue;
      }
    }
  }
}
