/*
 * Formats a Vector3D as text, optionally with a format string passed as the converter parameter,
 * and parses text back with the binding culture. Null maps to null in both directions, and other
 * bad input back-converts to UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  [ValueConversion(typeof(OBBEBEX.One.Geometry.Vector3D), typeof(string))]
  public class OneVector3DConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value == null)
        return null;
      
      // A non-null value of any other type throws InvalidCastException here.
      var vector = (OBBEBEX.One.Geometry.Vector3D)value;
      string formatString = parameter as string;
      if (!string.IsNullOrEmpty(formatString))
      {
        // The parameter becomes a composite format item. For example, "F2" becomes "{0:F2}", so
        // string.Format hands "F2" to the vector's own formatting.
        formatString = "{0:" + formatString + "}";
        return string.Format(culture, formatString, vector);
      }
      return vector.ToString(null, culture);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null)
        return null;
      
      try
      {
        // A non-string value fails this cast; the outer catch turns that into UnsetValue, just
        // like a parse failure or empty text.
        string stringValue = (string)value;
        if(!string.IsNullOrEmpty(stringValue))
        {
          try
          {
            return OBBEBEX.One.Geometry.Vector3D.Parse(stringValue, culture);
          }
          catch {
            return DependencyProperty.UnsetValue;  
          }
        }
        else
          return DependencyProperty.UnsetValue;
      }
      catch
      {
        return DependencyProperty.UnsetValue;
      }
    }
  }
}
