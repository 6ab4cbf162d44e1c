/*
 * Turns any bound object into the concept icon that IconProvider gives for its runtime type, or
 * null for a null value. Conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class ObjectTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : IconProvider.GetConceptIcon(value.GetType());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
