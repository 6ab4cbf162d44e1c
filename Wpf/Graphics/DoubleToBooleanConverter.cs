/*
 * Maps a numeric value to true only when it equals TrueValue, and maps a boolean back to TrueValue
 * or FalseValue.
 */
namespace OBBEBEX.One.Graphics.Desktop.Wpf;

[ValueConversion(typeof(double), typeof(bool))]
public class DoubleToBooleanConverter : IValueConverter
{
    public double FalseValue { get; set; }

    public double TrueValue { get; set; }

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value == null)
            return DependencyProperty.UnsetValue;

        try
        {
            var d = System.Convert.ToDouble(value);
            // Exact equality: with TrueValue 1, an input of 1.0 gives true, while 0.999 or
            // FalseValue 0 give false.
            return d.Equals(TrueValue);
        }
        catch (ArgumentException)
        { }
        catch (FormatException)
        { }
        return DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value == null)
            return DependencyProperty.UnsetValue;

        try
        {
            // Strings such as "True" parse; input that cannot be converted drops to the UnsetValue
            // return below.
            bool b = System.Convert.ToBoolean(value, culture);
            return b ? TrueValue : FalseValue;
        }
        catch (ArgumentException)
        { }
        catch (FormatException)
        { }
        return DependencyProperty.UnsetValue;
    }
}
