/*
 * Inverts WPF's BooleanToVisibilityConverter: true hides the element, while false, null or a
 * non-bool shows it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MELVENIX.Sesam.Wind.Helpers.Windows.Xaml
{
    public class BooleanToVisibilityConverterInverter : IValueConverter
    {
        private readonly BooleanToVisibilityConverter converter = new BooleanToVisibilityConverter();

        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            var visibility = converter.Convert(value, targetType, parameter,
                culture) as Visibility?;

            // Any inner result other than Collapsed, i.e. Visible, turns into Collapsed.
            return visibility == Visibility.Collapsed
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            var visibility = converter.ConvertBack(value, targetType, parameter,
                culture) as bool?;

            // Visible maps to false; any other visibility, or a null result, maps to true.
            return !visibility.GetValueOrDefault();
        }
    }
}
