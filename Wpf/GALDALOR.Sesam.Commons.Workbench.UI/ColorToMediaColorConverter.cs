/*
 * Maps ConceptCore colors to WPF media colors and back by copying the alpha, red, green and blue
 * channels one to one. Any other input type yields DependencyProperty.UnsetValue, which tells the
 * binding that no value was produced, so the target or source keeps its value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  [ValueConversion(typeof(ConceptCore.Color), typeof(System.Windows.Media.Color))]
  public class ColorToMediaColorConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (!(value is ConceptCore.Color css4Color))
        return DependencyProperty.UnsetValue;
      return System.Windows.Media.Color.FromArgb(css4Color.A, css4Color.R, css4Color.G, css4Color.B);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value is System.Windows.Media.Color mediaColor)
        return new ConceptCore.Color { A = mediaColor.A, R = mediaColor.R, G = mediaColor.G, B = mediaColor.B };
      return DependencyProperty.UnsetValue;
    }
  }
}
