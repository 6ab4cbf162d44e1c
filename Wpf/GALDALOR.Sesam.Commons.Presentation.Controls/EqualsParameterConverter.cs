namespace GALDALOR.Sesam.Commons.Presentation.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Converter that is converting a boolean value to a parameter value.
    /// </summary>
    /// <remarks>
    /// <para>Type Conversions</para>
    /// <para>Convert Values from Parameter to Value</para>
    ///         <para>null          to      null            = true</para>
    ///         <para>SomeValue     to      same SomeValue  = true</para>
    ///         <para>SomeValue     to      other SomeValue = not supported</para>
    ///         <para>SomeValue     to      null            = not supported</para>
    /// <para>Convert Values from Value to Parameter Type</para>
    ///         <para>true    to      same SomeValue  = SomeValue</para>
    ///         <para>false   to      same SomeValue  = not supported</para>
    /// </remarks>
    [ValueConversion(typeof(object), typeof(bool))]
    [ValueConversion(typeof(object), typeof(bool?))]
    public class EqualsParameterConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value checked to a null parameter is true
            if (value == null && parameter == null)
            {
                return true;
            }

            // A valid value checked equal to the same valid parameter is true
            if (value != null && value.Equals(parameter))
            {
                return true;
            }

            // A valid value checked equal to a different valid parameter is not supported
            // A valid value checked equal to a null parameter is not supported
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A true value checked equal to a valid parameter results in the parameter value
            if (value is bool)
            {
                if ((bool)value)
                {
                    return parameter;
                }
            }

            // A nullable true value checked equal to a valid parameter results in the parameter value
            // A nullable false and null values checked equal to any value is not supported
            if (value is bool?)
            {
                if (((bool?)value).HasValue)
                {
                    if (((bool?)value).Value)
                    {
                        return parameter;
                    }
                }
            }

            return DependencyProperty.UnsetValue;
        }
    }
}
