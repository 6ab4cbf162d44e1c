/*
 * Rectangle3D is an immutable box made of a corner (X, Y, Z) and three sizes, all stored as Length
 * values. Text and XML both go through Parse, which accepts six parts split by the culture's list
 * separator or by whitespace. ConvertToString produces separator-joined text that Parse can read
 * back. WriteXml writes six raw invariant-culture numbers, and ReadXml first tries exactly that
 * shape before falling back to Parse. Undefined (all six NaN) maps to empty input when parsing and
 * to null text when formatting.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace GALDALOR.Sesam.Commons.Quantities
{
    /// <summary>
    /// A box in 3D, given by a corner position and sizes along the three axes
    /// </summary>
    [DataContract]
    public struct Rectangle3D : IFormattable, IXmlSerializable
    {
        public Rectangle3D(QuantityTypes.Length x, QuantityTypes.Length y, QuantityTypes.Length z, QuantityTypes.Length sizeX, QuantityTypes.Length sizeY, QuantityTypes.Length sizeZ)
            : this()
        {
            X = x; Y = y; Z = z; SizeX = sizeX; SizeY = sizeY; SizeZ = sizeZ;
        }

        /// <summary>
        /// Each number is multiplied by the unit quantity, so the given numbers are read as
        /// multiples of that unit.
        /// </summary>
        public Rectangle3D(double x, double y, double z, double sizeX, double sizeY, double sizeZ, QuantityTypes.Length unit)
            : this()
        {
            X = x * unit; Y = y * unit; Z = z * unit; SizeX = sizeX * unit; SizeY = sizeY * unit; SizeZ = sizeZ * unit;
        }

        public QuantityTypes.Length SizeX { get; private set; }
        public QuantityTypes.Length SizeY { get; private set; }
        public QuantityTypes.Length SizeZ { get; private set; }
        public QuantityTypes.Length X { get; private set; }
        public QuantityTypes.Length Y { get; private set; }
        public QuantityTypes.Length Z { get; private set; }

        /// <summary>
        /// All six components are NaN, which is exactly the state IsUndefined recognises and
        /// ConvertToString turns into null.
        /// </summary>
        public static Rectangle3D Undefined { get; } = new Rectangle3D(
            new QuantityTypes.Length(double.NaN),
            new QuantityTypes.Length(double.NaN),
            new QuantityTypes.Length(double.NaN),
            new QuantityTypes.Length(double.NaN),
            new QuantityTypes.Length(double.NaN),
            new QuantityTypes.Length(double.NaN));


        /// <summary>
        /// Tests if a rectangle3D is undefined. If all the doubles are NaN, the value is undefined
        /// </summary>
        public static bool IsUndefined(Rectangle3D rect)
        {
            // A box with only some NaN components is not undefined and is formatted normally.
            return double.IsNaN(rect.X.Value) &&
                   double.IsNaN(rect.Y.Value) &&
                   double.IsNaN(rect.Z.Value) &&
                   double.IsNaN(rect.SizeX.Value) &&
                   double.IsNaN(rect.SizeY.Value) &&
                   double.IsNaN(rect.SizeZ.Value);
        }

        /// <summary>
        /// Parses the input string as an Rectangle3D
        /// </summary>
        /// <param name="source">The string to parse</param>
        /// <param name="provider">The format provider</param>
        /// <returns>The parsed Rectangle3D</returns>
        /// <exception cref="FormatException">Thrown if the input string is not in the correct format or if the input string has no number at all</exception>
        public static Rectangle3D Parse(string source, IFormatProvider provider)
        {
            // Null, empty or whitespace-only text gives Undefined rather than an exception.
            if (string.IsNullOrWhiteSpace(source))
                return Undefined;

            var s = source.Split(Direction3D.GetNumericListSeparator(provider));
            // If the culture separator gives fewer than six parts, the trimmed text is split on
            // runs of whitespace instead, so "0 0 0 1 2 3" is also accepted.
            if (s.Length < 6)
                s = System.Text.RegularExpressions.Regex.Split(source.Trim(), @"\s+");

            // When there are more than six parts, only the first six are read and the rest are
            // ignored.
            if (s.Length < 6)
                throw new FormatException("Invalid Rectangle3D format");

            var x = QuantityTypes.Length.Parse(s[0], provider);
            var y = QuantityTypes.Length.Parse(s[1], provider);
            var z = QuantityTypes.Length.Parse(s[2], provider);
            var sizeX = QuantityTypes.Length.Parse(s[3], provider);
            var sizeY = QuantityTypes.Length.Parse(s[4], provider);
            var sizeZ = QuantityTypes.Length.Parse(s[5], provider);

            // Private setters can be used here because the initializer runs inside the struct
            // itself.
            return new Rectangle3D
            {
                X = x,
                Y = y,
                Z = z,
                SizeX = sizeX,
                SizeY = sizeY,
                SizeZ = sizeZ
            };
        }

        public string ToString(string format, IFormatProvider provider)
        {
            return this.ConvertToString(format, provider);
        }

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // Only the raw Value numbers are written, with no unit text, using round-trip "R"
            // formatting and commas, so ReadXml's fast path restores them exactly.
            writer.WriteString(string.Format(CultureInfo.InvariantCulture, "{0:R},{1:R},{2:R},{3:R},{4:R},{5:R}", X.Value, Y.Value, Z.Value, SizeX.Value, SizeY.Value, SizeZ.Value));
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            var value = reader.ReadElementContentAsString();
            // first see if it's a comma separated list of six plain numbers
            var cords = value.Split(',');
            // The fast path needs exactly six comma-separated parts that are all plain invariant
            // numbers; anything else, such as text with units, goes to Parse.
            if (cords.Length == 6)
            {
                double x, y, z, sizeX, sizeY, sizeZ;
                if (double.TryParse(cords[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) &&
                    double.TryParse(cords[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y) &&
                    double.TryParse(cords[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z)  &&
                    double.TryParse(cords[3], NumberStyles.Float, CultureInfo.InvariantCulture, out sizeX) &&
                    double.TryParse(cords[4], NumberStyles.Float, CultureInfo.InvariantCulture, out sizeY) &&
                    double.TryParse(cords[5], NumberStyles.Float, CultureInfo.InvariantCulture, out sizeZ))
                {
                    X = new QuantityTypes.Length(x);
                    Y = new QuantityTypes.Length(y);
                    Z = new QuantityTypes.Length(z);
                    SizeX = new QuantityTypes.Length(sizeX);
                    SizeY = new QuantityTypes.Length(sizeY);
                    SizeZ = new QuantityTypes.Length(sizeZ);
                    return;
                }
            }

            // Empty element content reaches this line and becomes Undefined through Parse; a
            // malformed value throws FormatException.
            var point = Parse(value, CultureInfo.InvariantCulture);
            X = point.X;
            Y = point.Y;
            Z = point.Z;
            SizeX = point.SizeX;
            SizeY = point.SizeY;
            SizeZ = point.SizeZ;
        }

        #endregion

        internal string ConvertToString(string format, IFormatProvider provider)
        {
            if (IsUndefined(this)) return null;

            var sep = Direction3D.GetNumericListSeparator(provider);
            // With format "F1" the pattern is "{1:F1}{0} {2:F1}{0} …", so each component is
            // followed by the separator and a space; this matches the separator split in Parse.
            var frmt = "{1:" + format + "}" + "{0} " + "{2:" + format + "}" + "{0} " + "{3:" + format + "}" + "{0} " +
            "{4:" + format + "}" + "{0} " + "{5:" + format + "}" + "{0} " + "{6:" + format + "}";
            return string.Format(provider, frmt, sep, X, Y, Z, SizeX, SizeY, SizeZ);
        }
    }

}
