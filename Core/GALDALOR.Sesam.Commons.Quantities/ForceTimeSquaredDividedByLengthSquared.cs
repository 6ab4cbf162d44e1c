using QuantityTypes;

namespace GALDALOR.Sesam.Commons.Quantities
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using QuantityTypes;

    /// <summary>
    /// ForceTimeSquaredDividedByLengthSquared Quantity.<br />
    /// Base Quantities: Time, Length, Force<br />
    /// Code: ForceTimeSquaredDividedByLengthSquared<br />
    /// Standard metric unit: N*s^2/m^2<br />
    /// </summary>
    [DataContract]
    public struct ForceTimeSquaredDividedByLengthSquared : IQuantity<ForceTimeSquaredDividedByLengthSquared>, IXmlSerializable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ForceTimeSquaredDividedByLengthSquared" /> struct with the specified value.
        /// </summary>
        /// <param name="value">The value of this quantity.</param>
        public ForceTimeSquaredDividedByLengthSquared(double value)
            : this()
        {
            this.Value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ForceTimeSquaredDividedByLengthSquared" /> struct with the specified value and optionally a
        /// unit provider.
        /// </summary>
        /// <param name="value">The value of this quantity.</param>
        /// <param name="unitProvider">The unit provider. The default is the <see cref="UnitProvider.Default" />.</param>
        public ForceTimeSquaredDividedByLengthSquared(string value, IUnitProvider unitProvider = null)
            : this()
        {
            // UnitProvider.Default is used when unitProvider is null. Unparsable text throws
            // FormatException.
            this.Value = ForceTimeSquaredDividedByLengthSquared.Parse(value, unitProvider ?? UnitProvider.Default).Value;
        }

        /// <summary>
        /// Gets the value of this quantity.
        /// </summary>
        public double Value { get; private set; }

        /// <summary>The parse.</summary>
        /// <param name="input">The input.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="unitProvider">The unit provider.</param>
        /// <exception cref="FormatException">Thrown if the input has an invalid format.</exception>
        /// <returns>A <see cref="ForceTimeSquaredDividedByLengthSquared" />.</returns>
        public static ForceTimeSquaredDividedByLengthSquared Parse(string input, IFormatProvider provider, IUnitProvider unitProvider = null)
        {
            // Precedence: explicit unit provider, then a format provider that is also a unit
            // provider, then UnitProvider.Default.
            if (unitProvider == null)
            {
                unitProvider = provider as IUnitProvider ?? UnitProvider.Default;
            }

            ForceTimeSquaredDividedByLengthSquared result;

            // The unit provider reads the number and a symbol such as N*s^2/m^2. Failure throws
            // rather than producing a default value.
            if (!unitProvider.TryParse<ForceTimeSquaredDividedByLengthSquared>(input, provider, out result))
            {
                throw new FormatException("Invalid format.");
            }

            return result;
        }

        /// <summary>The parse.</summary>
        /// <param name="input">The input.</param>
        /// <param name="provider">The provider.</param>
        /// <exception cref="FormatException">Thrown if the input has an invalid format.</exception>
        /// <returns>A <see cref="ForceTimeSquaredDividedByLengthSquared" />.</returns>
        public static ForceTimeSquaredDividedByLengthSquared Parse(string input, IFormatProvider provider = null)
        {
            return Parse(input, provider, null);
        }

        /// <summary>The parse.</summary>
        /// <param name="input">The input.</param>
        /// <param name="unitProvider">The unit provider.</param>
        /// <exception cref="FormatException">Thrown if the input has an invalid format.</exception>
        /// <returns>A <see cref="ForceTimeSquaredDividedByLengthSquared" />.</returns>
        public static ForceTimeSquaredDividedByLengthSquared Parse(string input, IUnitProvider unitProvider)
        {
            // A null unitProvider yields a null culture, which Parse replaces with
            // UnitProvider.Default.
            return Parse(input, unitProvider?.Culture, unitProvider);
        }

        /// <summary>The try parse.</summary>
        /// <param name="input">The input.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="unitProvider">The unit provider.</param>
        /// <param name="result">The result.</param>
        /// <returns>Returns true if successful.</returns>
        public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out ForceTimeSquaredDividedByLengthSquared result)
        {
            if (unitProvider == null)
            {
                unitProvider = provider as IUnitProvider ?? UnitProvider.Default;
            }

            // Same provider resolution as Parse, returning false on failure instead of throwing.
            return unitProvider.TryParse<ForceTimeSquaredDividedByLengthSquared>(input, provider, out result);
        }

        /// <summary>The parse json.</summary>
        /// <param name="input">The input.</param>
        /// <returns>A <see cref="ForceTimeSquaredDividedByLengthSquared" />.</returns>
        public static ForceTimeSquaredDividedByLengthSquared ParseJson(string input)
        {
            // Invariant culture keeps the decimal point fixed regardless of the machine culture.
            return Parse(
                input, 
#pragma warning disable CA1305 // Specify IFormatProvider - all files use this pattern
                CultureInfo.InvariantCulture);
#pragma warning restore CA1305 // Specify IFormatProvider
        }

        /// <summary>The op_ addition.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="ForceTimeSquaredDividedByLengthSquared" />.</returns>
        public static ForceTimeSquaredDividedByLengthSquared operator +(ForceTimeSquaredDividedByLengthSquared x, ForceTimeSquaredDividedByLengthSquared y)
        {
            return new ForceTimeSquaredDividedByLengthSquared(x.Value + y.Value);
        }

        /// <summary>The multiply.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="z">The z.</param>
        /// <returns>A <see cref="ForceTimeSquaredDividedByLengthSquared" />.</returns>
        public static ForceTimeSquaredDividedByLengthSquared Multiply(Force x, Time y, Length z)
        {
            // Force times time squared divided by length squared: 10 N, 2 s and 4 m give 10 × 4 /
            // 16 = 2.5. The signs of time and length drop out because both are squared. A zero
            // length yields infinity or NaN.
            return new ForceTimeSquaredDividedByLengthSquared(x.Value * Math.Pow(y.Value, 2) / Math.Pow(z.Value, 2));
        }

        /// <summary>The op_ division.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="ForceTimeSquaredDividedByLengthSquared" />.</returns>
        public static ForceTimeSquaredDividedByLengthSquared operator /(ForceTimeSquaredDividedByLengthSquared x, double y)
        {
            // A zero divisor produces infinity or NaN instead of an exception.
            return new ForceTimeSquaredDividedByLengthSquared(x.Value / y);
        }

        /// <summary>The op_ division.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="double" />.</returns>
        public static double operator /(ForceTimeSquaredDividedByLengthSquared x, ForceTimeSquaredDividedByLengthSquared y)
        {
            // Unitless ratio: 9 N*s^2/m^2 divided by 3 N*s^2/m^2 gives 3.
            return x.Value / y.Value;
        }

        /// <summary>The op_ equality.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public static bool operator ==(ForceTimeSquaredDividedByLengthSquared x, ForceTimeSquaredDividedByLengthSquared y)
        {
            // double.Equals makes NaN equal to NaN here, while <, >, <= and >= all return false
            // when either side is NaN.
            return x.Value.Equals(y.Value);
        }

        /// <summary>The op_ greater than.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public static bool operator >(ForceTimeSquaredDividedByLengthSquared x, ForceTimeSquaredDividedByLengthSquared y)
        {
            // Comparisons involving NaN are always false.
            return x.Value > y.Value;
        }

        /// <summary>The op_ greater than or equal.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public static bool operator >=(ForceTimeSquaredDividedByLengthSquared x, ForceTimeSquaredDividedByLengthSquared y)
        {
            return x.Value >= y.Value;
        }

        /// <summary>The op_ inequality.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public static bool operator !=(ForceTimeSquaredDividedByLengthSquared x, ForceTimeSquaredDividedByLengthSquared y)
        {
            return !x.Value.Equals(y.Value);
        }

        /// <summary>The op_ less than.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public static bool operator <(ForceTimeSquaredDividedByLengthSquared x, ForceTimeSquaredDividedByLengthSquared y)
        {
            return x.Value < y.Value;
        }

        /// <summary>The op_ less than or equal.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public static bool operator <=(ForceTimeSquaredDividedByLengthSquared x, ForceTimeSquaredDividedByLengthSquared y)
        {
            return x.Value <= y.Value;
        }

        /// <summary>The op_ multiply.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="ForceTimeSquaredDividedByLengthSquared" />.</returns>
        public static ForceTimeSquaredDividedByLengthSquared operator *(double x, ForceTimeSquaredDividedByLengthSquared y)
        {
            return new ForceTimeSquaredDividedByLengthSquared(x * y.Value);
        }

        /// <summary>The op_ multiply.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="ForceTimeSquaredDividedByLengthSquared" />.</returns>
        public static ForceTimeSquaredDividedByLengthSquared operator *(ForceTimeSquaredDividedByLengthSquared x, double y)
        {
            return new ForceTimeSquaredDividedByLengthSquared(x.Value * y);
        }

        /// <summary>The op_ subtraction.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="ForceTimeSquaredDividedByLengthSquared" />.</returns>
        public static ForceTimeSquaredDividedByLengthSquared operator -(ForceTimeSquaredDividedByLengthSquared x, ForceTimeSquaredDividedByLengthSquared y)
        {
            return new ForceTimeSquaredDividedByLengthSquared(x.Value - y.Value);
        }

        /// <summary>The op_ unary plus.</summary>
        /// <param name="x">The x.</param>
        /// <returns>A <see cref="ForceTimeSquaredDividedByLengthSquared" />.</returns>
        public static ForceTimeSquaredDividedByLengthSquared operator +(ForceTimeSquaredDividedByLengthSquared x)
        {
            return new ForceTimeSquaredDividedByLengthSquared(x.Value);
        }

        /// <summary>The op_ unary negation.</summary>
        /// <param name="x">The x.</param>
        /// <returns>A <see cref="ForceTimeSquaredDividedByLengthSquared" />.</returns>
        public static ForceTimeSquaredDividedByLengthSquared operator -(ForceTimeSquaredDividedByLengthSquared x)
        {
            return new ForceTimeSquaredDividedByLengthSquared(-x.Value);
        }

        /// <summary>The compare to.</summary>
        /// <param name="other">The other.</param>
        /// <returns>A <see cref="int" />.</returns>
        public int CompareTo(ForceTimeSquaredDividedByLengthSquared other)
        {
            // double.CompareTo orders NaN below every other value, so sorting is total even though
            // the < and > operators are not.
            return this.Value.CompareTo(other.Value);
        }

        /// <summary>The compare to.</summary>
        /// <param name="obj">The obj.</param>
        /// <returns>A <see cref="int" />.</returns>
        public int CompareTo(object obj)
        {
            // Unboxing throws when obj is null or is not this type.
            return this.CompareTo((ForceTimeSquaredDividedByLengthSquared)obj);
        }

        /// <summary>The convert to.</summary>
        /// <param name="unit">The unit.</param>
        /// <returns>A <see cref="double" />.</returns>
        double IQuantity.ConvertTo(IQuantity unit)
        {
            // Throws InvalidCastException for a unit of another quantity type.
            return this.ConvertTo((ForceTimeSquaredDividedByLengthSquared)unit);
        }

        /// <summary>The convert to.</summary>
        /// <param name="unit">The unit.</param>
        /// <returns>A <see cref="double" />.</returns>
        public double ConvertTo(ForceTimeSquaredDividedByLengthSquared unit)
        {
            // Number of the given unit contained in this value: 7 converted to
            // NewtonSecondSquaredDividedByMeterSquared gives 7.
            return this.Value / unit.Value;
        }

        /// <summary>The equals.</summary>
        /// <param name="obj">The obj.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public override bool Equals(object obj)
        {
            // Any other type is unequal, whatever its Value.
            return obj is ForceTimeSquaredDividedByLengthSquared && Equals((ForceTimeSquaredDividedByLengthSquared)obj);
        }

        /// <summary>The equals.</summary>
        /// <param name="other">The other.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public bool Equals(ForceTimeSquaredDividedByLengthSquared other)
        {
            return this.Value.Equals(other.Value);
        }

        /// <summary>The get hash code.</summary>
        /// <returns>A <see cref="int" />.</returns>
        public override int GetHashCode()
        {
            // Uses only Value, so equal instances hash alike.
            return this.Value.GetHashCode();
        }

        /// <summary>The multiply by.</summary>
        /// <param name="x">The x.</param>
        /// <returns>A <see cref="IQuantity" />.</returns>
        public IQuantity MultiplyBy(double x)
        {
            // The scaled copy is returned boxed as IQuantity.
            return this * x;
        }

        /// <summary>The add.</summary>
        /// <param name="x">The x.</param>
        /// <exception cref="InvalidOperationException">Can only add quantities of the same types.</exception>
        /// <returns>The <see cref="IQuantity"/>.</returns>
        public IQuantity Add(IQuantity x)
        {
            // Only the runtime type is checked. Values add directly because every instance stores
            // its value in N*s^2/m^2.
            if (!(x is ForceTimeSquaredDividedByLengthSquared))
            {
                throw new InvalidOperationException("Can only add quantities of the same types.");
            }

            return new ForceTimeSquaredDividedByLengthSquared(this.Value + x.Value);
        }

        /// <summary>The set from string.</summary>
        /// <param name="s">The s.</param>
        /// <param name="provider">The provider.</param>
        public void SetFromString(string s, IUnitProvider provider)
        {
            // Parsing completes before assignment, so a FormatException leaves Value as it was.
            this.Value = ForceTimeSquaredDividedByLengthSquared.Parse(s, provider).Value;
        }

        /// <summary>The to string.</summary>
        /// <returns>A <see cref="string" />.</returns>
        public override string ToString()
        {
            // UnitProvider.Default is passed as the format provider and is then picked up as the
            // unit provider too.
            return ToString(null, UnitProvider.Default);
        }

        /// <summary>The to string.</summary>
        /// <param name="format">The format.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <returns>A <see cref="string" />.</returns>
        public string ToString(string format, IFormatProvider formatProvider = null)
        {
            // When the format provider is also a unit provider, it supplies the unit text.
            var unitProvider = formatProvider as IUnitProvider ?? UnitProvider.Default;
            return this.ToString(format, formatProvider, unitProvider);
        }

        /// <summary>The to string.</summary>
        /// <param name="format">The format.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <param name="unitProvider">The unit provider.</param>
        /// <returns>A <see cref="string" />.</returns>
        public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider)
        {
            if (unitProvider == null)
            {
                unitProvider = formatProvider as IUnitProvider ?? UnitProvider.Default;
            }

            // The choice of unit and symbol in the output is left to the unit provider.
            return unitProvider.Format(format, formatProvider, this);
        }

        XmlSchema IXmlSerializable.GetSchema() => null;

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // Written with "R" so the double parses back unchanged. The value is in N*s^2/m^2 and
            // no unit is written.
            writer.WriteString(this.Value.ToString("R", CultureInfo.InvariantCulture));
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            var input = reader.ReadElementContentAsString();
            // A bare invariant number, as WriteXml writes it, is read directly. Other text goes
            // through unit-aware Parse, which throws FormatException if it cannot read it.
            if (double.TryParse(input, NumberStyles.Float, CultureInfo.InvariantCulture, out var v))
            {
                this.Value = v;
            }
            else
            {
                this.Value = ForceTimeSquaredDividedByLengthSquared.Parse(input, CultureInfo.InvariantCulture).Value;
            }
        }

        /// <summary>
        /// Gets a <see cref="ForceTimeSquaredDividedByLengthSquared" /> with value 1 N*s^2/m^2<br />
        /// Alias: NewtonSecondSquaredDividedByMeterSquared.
        /// </summary>
        [Unit("N*s^2/m^2", true)]
        public static ForceTimeSquaredDividedByLengthSquared NewtonSecondSquaredDividedByMeterSquared { get; } = new ForceTimeSquaredDividedByLengthSquared(1);
    }
}
