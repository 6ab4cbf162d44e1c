/*
 * Binding converter that passes integers through and substitutes -1 for anything else in both
 * directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MELVENIX.Sesam.Wind.Helpers.Windows.Xaml
{
    public class ValidateNumericInput : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (value is int)
                return value;

            return -1;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // So text '12' becomes 12 but 'abc', null or '-1' all come back as -1.
            if (!int.TryParse(value?.ToString(), out var returnValue))
                return -1;

            return returnValue;
        }
    }
}
