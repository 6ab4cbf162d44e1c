using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace MELVENIX.Sesam.Wind.Helpers.Windows.Xaml
{
    public partial class StringToColorConverter
    {
        /// <summary>
        /// A colour text (a name or #[AA]RRGGBB, as in OneDesign.Colors) gives its Color, or a brush of it when the
        /// target is a Brush; no text gives nothing.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not string text || string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            var color = (Color)ColorConverter.ConvertFromString(text);
            return typeof(Brush).IsAssignableFrom(targetType) ? new SolidColorBrush(color) : color;
        }
    }
}
