/*
 * Carries a conversion time, defaulting to local time at construction, its format provider and an
 * optional software name and version.
 */
using System;

namespace MELVENIX.Sesam.Wind.Converters.SuperElement
{
    public class SignatureProvider
    {
        public DateTime ConversionDateTime { get; set; } = DateTime.Now;
        public IFormatProvider ConversionDateTimeFormat { get; set; } = System.Globalization.CultureInfo.InvariantCulture;
        public string? SoftwareNameAndVersion { get; set; }
    }
}
