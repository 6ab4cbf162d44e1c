/*
 * Binds a Color to a new SolidColorBrush and reads the color back out of a SolidColorBrush.
 */
namespace OBBEBEX.One.Graphics.Desktop.Wpf;

[ValueConversion(typeof(Color), typeof(Brush))]
public class ColorToBrushConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is Color color)
        {
            MediaColor mColor = color.ToMediaColor();
            return new SolidColorBrush
            {
                Color = mColor
            };
        }
        // Unlike ConvertBack, non-Color input returns null rather than UnsetValue, so the target
        // receives a null brush.
        return null;
    }
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is SolidColorBrush brush)
        {
            return brush.Color.ToColor();
        }
        return DependencyProperty.UnsetValue;
    }
}
