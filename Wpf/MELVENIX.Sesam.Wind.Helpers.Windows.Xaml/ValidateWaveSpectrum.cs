/*
 * Checks whether an integer is one of the allowed wave spectrum codes, both as a static helper and
 * as a binding converter yielding a bool.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace MELVENIX.Sesam.Wind.Helpers.Windows.Xaml
{
    public class ValidateWaveSpectrum : IValueConverter
    {
        /// <summary>
        /// Allowed codes; 3 and any value above 6 are rejected.
        /// </summary>
        private static readonly List<int> ValidWaveSpectrumValues = new List<int> { 1, 2, 4, 5, 6 };

        public static bool Validate(int waveSpectrum)
        {
            return ValidWaveSpectrumValues.Contains(waveSpectrum);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int waveSpectrum;

            // A null or non-int value, such as a string '4', gives false rather than being parsed.
            if (value is int)
                waveSpectrum = (int)value;
            else
                return false;

            return Validate(waveSpectrum);
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new NotImplementedException();
        }
    }
}
