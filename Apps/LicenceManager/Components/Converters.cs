using Avalonia.Data.Converters;
using Avalonia.Media;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Components;

/// <summary>true to false and back, e.g. to show a control while a flag is off.</summary>
public class BooleanInverterConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is bool b ? !b : value;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => value is bool b ? !b : value;
}

/// <summary>Whether an enum value equals the value given as the parameter.</summary>
public class EnumToBoolConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => Equals(value, parameter);

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => value is true ? parameter : Avalonia.Data.BindingOperations.DoNothing;
}

/// <summary>A fifth of a width, for five equal columns.</summary>
public class FifthWidthConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is double width ? width / 5 : value;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>Underlines the language bar entry of the current language (the parameter), case-insensitively.</summary>
public class LanguageUnderlineConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        string.Equals(value as string, parameter as string, StringComparison.OrdinalIgnoreCase) ? TextDecorations.Underline : null;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
