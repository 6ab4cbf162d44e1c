/*
 * Formats Rectangle3D values as culture-specific text and parses edited text back; any input it
 * cannot handle yields DependencyProperty.UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GALDALOR.Sesam.Commons.Quantities;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Converts 3D Rectangle to string and vice versa, to display this type in PropertyGrid.
    /// </summary>
    [ValueConversion(typeof(Rectangle3D), typeof(string))]
    public sealed class Rectangle3DConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Other value types and non-string targets give UnsetValue.
            if (value is Rectangle3D && targetType == typeof(string))
            {
                var rectangle3D = (Rectangle3D)value;
                // Uses the type's default format, since the format argument is null.
                return rectangle3D.ToString(null, culture);
            }
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // Non-string input becomes null here, so it is treated like empty text and returns
            // UnsetValue.
            string stringValue = value as string;
            if (string.IsNullOrEmpty(stringValue))
            {
                return DependencyProperty.UnsetValue;
            }
            try
            {
                // Any exception thrown by Parse becomes UnsetValue.
                return Rectangle3D.Parse(stringValue, culture);
            }
            catch
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
