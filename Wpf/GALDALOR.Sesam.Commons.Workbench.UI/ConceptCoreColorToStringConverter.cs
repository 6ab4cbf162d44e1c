/*
 * Shows a ConceptCore color as its hex string and parses edited text back into a color.
 * Unsupported input gives DependencyProperty.UnsetValue rather than an exception.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  [ValueConversion(typeof(ConceptCore.Color), typeof(string))]
  public class ConceptCoreColorToStringConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value is ConceptCore.Color color)
        return color.ToHexString();
      return DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value is string colorString && !string.IsNullOrWhiteSpace(colorString))
      {
        // A parse failure is turned into UnsetValue, so mistyped text leaves the bound color
        // untouched instead of throwing out of the binding.
        try
        {
          return ConceptCore.Color.Parse(colorString);
        }
        catch
        {
          return DependencyProperty.UnsetValue;
        }
      }

      return DependencyProperty.UnsetValue;
    }
  }
}
