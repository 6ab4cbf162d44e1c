/*
 * Lets WPF bindings convert between Color and MediaColor in both directions through the
 * ColorExtensions helpers.
 */
namespace OBBEBEX.One.Graphics.Desktop.Wpf;

[ValueConversion(typeof(Color), typeof(MediaColor))]
public class ColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is Color color)
            return color.ToMediaColor();
        // Any other input yields UnsetValue, so the binding falls back to its fallback or default
        // value.
        return DependencyProperty.UnsetValue;

    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is MediaColor mColor)
            return mColor.ToColor();
        return DependencyProperty.UnsetValue;
    }
}
