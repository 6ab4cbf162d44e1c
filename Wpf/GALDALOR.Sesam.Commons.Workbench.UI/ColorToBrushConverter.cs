using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace GALDALOR.Sesam.Commons.Workbench.UI;

/// <summary>Fills a shape with a concept colour: a solid brush of the colour, and the colour back from a solid brush.</summary>
[ValueConversion(typeof(ConceptCore.Color), typeof(Brush))]
public class ColorToBrushConverter : IValueConverter
{
    private readonly ColorToMediaColorConverter colorConverter = new();

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        colorConverter.Convert(value, typeof(System.Windows.Media.Color), parameter, culture) is System.Windows.Media.Color c ? new SolidColorBrush(c) : DependencyProperty.UnsetValue;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is SolidColorBrush brush ? colorConverter.ConvertBack(brush.Color, typeof(ConceptCore.Color), parameter, culture) : DependencyProperty.UnsetValue;
}
