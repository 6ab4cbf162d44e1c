/*
 * Holds a direction as three Length components and converts it to and from text. Parse splits on a
 * culture-dependent separator or, failing that, on whitespace, and accepts two or three parts.
 * ToString formats each component with the provider and joins them with the same separator. XML
 * writing emits invariant round-trip numbers joined by commas. XML reading tries that form first
 * and otherwise falls back to Parse with the invariant culture.
 */
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.Quantities
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    /// <summary>
    /// Direction expressed in three dimensions.
    /// </summary>
    [DataContract]
    public struct Direction3D : IFormattable, IXmlSerializable
    {
        public Direction3D(Length x, Length y, Length z) : this()
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Direction3D(double x, double y, double z, Length unit) : this()
        {
            // Each number scales the given unit Length, so the same unit value sets the scale of
            // all three components.
            X = x * unit;
            Y = y * unit;
            Z = z * unit;
        }

        public Length X { get; private set; }

        public Length Y { get; private set; }

        public Length Z { get; private set; }

        public static Direction3D Undefined { get; } = new Direction3D(new Length(double.NaN), new Length(double.NaN), new Length(double.NaN));

#pragma warning disable SA1126 // Prefix with this.
        /// <summary>
        /// All three components must be NaN; a direction with only one NaN component does not count
        /// as undefined.
        /// </summary>
        public static bool IsUndefined(Direction3D direction)
        {
            return double.IsNaN(direction.X.Value) && double.IsNaN(direction.Y.Value) && double.IsNaN(direction.Z.Value);
        }

        public static Direction3D Parse(string source, IFormatProvider provider)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                return Direction3D.Undefined;
            }

            // With a '.' decimal separator the list separator is ',', so "1,2,3" gives three
            // parts; a culture using ',' for decimals needs "1;2;3" instead.
            var numericList = source.Split(GetNumericListSeparator(provider));

            if (numericList.Length < 2)
            {
                // Fallback for space-separated input such as "1 2 3"; trimming first prevents
                // empty leading or trailing parts.
                numericList = Regex.Split(source.Trim(), @"\s+");
            }

            if (numericList.Length < 2)
            {
                throw new FormatException("Invalid Direction3D format");
            }

            var x = Length.Parse(numericList[0], provider);
            var y = Length.Parse(numericList[1], provider);

            // Two-part input leaves Z at zero metres.
            var z = 0d * Length.Metre;

            if (numericList.Length > 2)
            {
                z = Length.Parse(numericList[2], provider);
            }

            return new Direction3D(x, y, z);
        }

        public override string ToString()
        {
            return this.ConvertToString(format: null, provider: null);
        }

        public string ToString(string format, IFormatProvider provider)
        {
            return this.ConvertToString(format, provider);
        }
#pragma warning restore SA1126 // Prefix with this.

        XmlSchema IXmlSerializable.GetSchema() => null;

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteString(
                string.Format(
                    CultureInfo.InvariantCulture,
#pragma warning disable CA1305 // Specify IFormatProvider - all files use this pattern
                    "{0:R},{1:R},{2:R}",
#pragma warning restore CA1305 // Specify IFormatProvider
                    this.X.Value,
                    this.Y.Value,
                    this.Z.Value));
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            var input = reader.ReadElementContentAsString();

            var numericList = input.Split(',');

            // Fast path for the exact text WriteXml produces: three invariant numbers with no
            // units.
            if (numericList.Length == 3
                && double.TryParse(numericList[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
                && double.TryParse(numericList[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y)
                && double.TryParse(numericList[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var z))
            {
                this.X = new Length(x);
                this.Y = new Length(y);
                this.Z = new Length(z);
            }
            else
            {
                // Any other content, such as values with units, goes through Parse; empty or
                // whitespace content yields Undefined.
                var direction = Direction3D.Parse(input, System.Globalization.CultureInfo.InvariantCulture);
                this.X = direction.X;
                this.Y = direction.Y;
                this.Z = direction.Z;
            }
        }

        internal static char GetNumericListSeparator(IFormatProvider provider)
        {
            // A comma is the default, but it would clash with a culture whose decimal mark starts
            // with a comma, so a semicolon is used in that case.
            char decimalSeparator = ',';
            NumberFormatInfo instance = NumberFormatInfo.GetInstance(provider);
            if (instance.NumberDecimalSeparator.Length > 0 && decimalSeparator == instance.NumberDecimalSeparator[0])
            {
                decimalSeparator = ';';
            }

            return decimalSeparator;
        }

        internal string ConvertToString(string format, IFormatProvider provider)
        {
            if (IsUndefined(this))
            {
                // An undefined direction formats as null rather than text.
                return null;
            }

            var separator = GetNumericListSeparator(provider);
            // Argument 0 is the separator and arguments 1 to 3 are the components, so the output
            // reads "X, Y, Z" with a space after each separator.
            var formatString = "{1:" + format + "}{0} {2:" + format + "}{0} {3:" + format + "}";
            return string.Format(provider, formatString, separator, X, Y, Z);
        }
    }
}
