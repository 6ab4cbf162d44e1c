/*
 * ConvertBack always throws ApplicationException, so bindings through this converter can only pass
 * values from source to target.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MELVENIX.Sesam.Wind.Helpers.Windows.Xaml
{
    public partial class StringToColorConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            throw new ApplicationException("Not implemented");
        }
    }
}
