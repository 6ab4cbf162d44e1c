using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
#region

using QuantityTypes;
#endregion

namespace GALDALOR.Sesam.Commons.Quantities
{
    /// <summary>
    /// Position with units that is three-dimensional.
    /// </summary>
    [DataContract]
    public struct Position3D : IFormattable, IXmlSerializable
    {
        #region Constructors
        /// <summary>
        /// Creates a position with given coordinates
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <seealso cref="Length"/>
        public Position3D(Length x, Length y, Length z):this()
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Creates a position with given coordinates in specific unit.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <param name="unit"></param>
        /// <seealso cref="Length"/>
        public Position3D(double x, double y, double z, Length unit):this()
        {
            // Each coordinate is scaled by unit. Example: x = 2 with Length.Metre gives 2 m.
            X = x * unit;
            Y = y * unit;
            Z = z * unit;
        }

        /// <summary>
        /// Positions in meter
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public Position3D(double x, double y, double z):this()
        {
            X = new Length(x);
            Y = new Length(y);
            Z = new Length(z);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the <see cref="Length"/> along the x-axis.
        /// </summary>
        public Length X { get; private set; }

        /// <summary>
        /// Gets the <see cref="Length"/> along the y-axis.
        /// </summary>
        public Length Y { get; private set; }

        /// <summary>
        /// Gets the <see cref="Length"/> along the z-axis.
        /// </summary>
        public Length Z { get; private set; }
        #endregion

        #region Constants
        /// <summary>
        /// Represents a position that has no valid value.
        /// </summary>
        public static Position3D Undefined { get; } =
            new Position3D(
                new Length(double.NaN), new Length(double.NaN), new Length(double.NaN));

        #endregion

        #region Methods

        /// <summary>
        /// Gets value to indicate if a position has a valid value.
        /// </summary>
        /// <param name="point"></param>
        /// <returns>Returns true if point is undefined.</returns>
        public static bool IsUndefined(Position3D point) =>
            double.IsNaN(point.X.Value) && double.IsNaN(point.Y.Value) && double.IsNaN(point.Z.Value);
        #endregion

        #region Operators

        /// <summary>
        /// Gives the direction from b to a, component by component, so the operand order matters.
        /// </summary>
        public static Direction3D operator -(Position3D a, Position3D b)
        {
            return new Direction3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }
        #endregion

        #region Parse

        /// <summary>
        /// Converts the specified string representation of a Position3D to its
        /// Position3D equivalent using the specified <paramref name="provider"/>.
        /// </summary>
        /// <param name="source">Source value.</param>
        /// <param name="provider">Format provider or null to use default/invariant.</param>
        /// <returns>Parsed vector.</returns>
        /// <exception cref="FormatException">Invalid format in source.</exception>
        public static Position3D Parse(string source, IFormatProvider provider)
        {
            // Null, empty or whitespace input returns Undefined instead of throwing.
            if (string.IsNullOrWhiteSpace(source)) return Undefined;
            var separator = Direction3D.GetNumericListSeparator(provider);
            // The separator depends on provider, so text should be parsed with the provider it was
            // formatted with.
            var parts = source.Split(separator);
            // When no separator is found, whitespace-separated coordinates are tried instead.
            if (parts.Length < 2)
                parts = Regex.Split(source.Trim(), @"\s+");
            // At least x and y are required. Parts beyond the third are ignored.
            if (parts.Length < 2) throw new FormatException("Invalid Position3D format");
            var x = Length.Parse(parts[0], provider);
            var y = Length.Parse(parts[1], provider);
            // With only two parts the point lies in the XY plane at z = 0.
            var z = 0.0 * Length.Metre; // default to XY
            if (parts.Length > 2)
                z = Length.Parse(parts[2], provider);
            return new Position3D(x, y, z);
        }
		#endregion

		#region Object

		public override string ToString()
        {
            return ConvertToString(null, null);
        }
        
        public string ToString(string format, IFormatProvider provider)
        {
            return ConvertToString(format, provider);
        }

		#endregion

		#region IXmlSerializable
		XmlSchema IXmlSerializable.GetSchema() => null;

		void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // Bare numbers with no units. Invariant culture uses '.' for decimals, so the comma
            // cannot clash. Undefined writes NaN three times, and ReadXml reads that back as
            // Undefined.
            writer.WriteString(string.Format(CultureInfo.InvariantCulture,
                "{0:R},{1:R},{2:R}", X.Value, Y.Value, Z.Value));
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            string element = reader.ReadElementContentAsString();
            string[] c = element.Split(',');
            // The fast path needs exactly three comma-separated plain numbers, used as raw Length
            // values.
            if (c.Length == 3 &&
                double.TryParse(c[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double n1) &&
                double.TryParse(c[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double n2) &&
                double.TryParse(c[2], NumberStyles.Float, CultureInfo.InvariantCulture, out double n3))
            {
                X = new Length(n1);
                Y = new Length(n2);
                Z = new Length(n3);
                return;
            }
            // Any other text, including coordinates with units, goes through Parse. An empty
            // element yields Undefined.
            var pos = Parse(element, CultureInfo.InvariantCulture);
            X = pos.X;
            Y = pos.Y;
            Z = pos.Z;
        }
        #endregion

        /// <summary>
        /// Format using invariant terms, assumed source measures in metre.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="provider"></param>
        /// <returns></returns>
        internal string ConvertToString(string format, IFormatProvider provider)
        {
            // Undefined formats as null, so ToString() can return null. A point with only some NaN
            // coordinates is still formatted.
            if (IsUndefined(this)) return null;
            char separator = Direction3D.GetNumericListSeparator(provider);
            // Example: format "F2" gives "{1:F2}{0} {2:F2}{0} {3:F2}", with {0} the separator
            // followed by a space.
            string result = "{1:" + format + "}{0} {2:" + format + "}{0} {3:" + format + "}";
            return string.Format(provider, result, separator, X, Y, Z);
        }
    }
}
