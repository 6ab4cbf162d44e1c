/*
 * Converts ConceptCore.Vector values to culture-specific text and back, passing null through in
 * both directions and mapping bad input to UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI;

/// <summary>
/// Converts 3D vector to string and vice versa, to display this type in PropertyGrid.
/// </summary>
[ValueConversion(typeof(ConceptCore.Vector), typeof(string))]
public class VectorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Any non-null value must be a Vector, or the cast throws.
        return value == null
            ? null
            : ((ConceptCore.Vector)value).ToString(culture);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Unlike empty text, null maps back to null rather than to UnsetValue.
        if (value == null)
        {
            return null;
        }

        try
        {
            // A non-string value makes this cast throw, which the outer catch turns into
            // UnsetValue; parse failures are caught by the inner one.
            var stringValue = (string)value;
            if (string.IsNullOrEmpty(stringValue))
            {
                return DependencyProperty.UnsetValue;
            }
            try
            {
                return ConceptCore.Vector.Parse(stringValue, culture);
            }
            catch
            {
                return DependencyProperty.UnsetValue;
            }
        }
        catch
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
