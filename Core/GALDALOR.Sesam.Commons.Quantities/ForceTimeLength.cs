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
    /// ForceTimeLength Quantity.<br />
    /// Base Quantities: Time, Length, Force<br />
    /// Code: ForceTimeLength<br />
    /// Standard metric unit: N*s*m<br />
    /// </summary>
    [DataContract]
    public struct ForceTimeLength : IQuantity<ForceTimeLength>, IXmlSerializable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ForceTimeLength" /> struct with the specified value.
        /// </summary>
        /// <param name="value">The value of this quantity.</param>
        public ForceTimeLength(double value)
            : this()
        {
            this.Value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ForceTimeLength" /> struct with the specified value and optionally a
        /// unit provider.
        /// </summary>
        /// <param name="value">The value of this quantity.</param>
        /// <param name="unitProvider">The unit provider. The default is the <see cref="UnitProvider.Default" />.</param>
        public ForceTimeLength(string value, IUnitProvider unitProvider = null)
            : this()
        {
            // A null unitProvider falls back to UnitProvider.Default. Unparsable text throws
            // FormatException.
            this.Value = ForceTimeLength.Parse(value, unitProvider ?? UnitProvider.Default).Value;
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
        /// <returns>A <see cref="ForceTimeLength" />.</returns>
        public static ForceTimeLength Parse(string input, IFormatProvider provider, IUnitProvider unitProvider = null)
        {
            // An explicit unit provider wins, then a format provider that is also a unit provider,
            // then UnitProvider.Default.
            if (unitProvider == null)
            {
                unitProvider = provider as IUnitProvider ?? UnitProvider.Default;
            }

            ForceTimeLength result;

            // Number and unit symbol, such as N*s*m, are read by the unit provider. Failure throws
            // instead of yielding a zero value.
            if (!unitProvider.TryParse<ForceTimeLength>(input, provider, out result))
            {
                throw new FormatException("Invalid format.");
            }

            return result;
        }

        /// <summary>The parse.</summary>
        /// <param name="input">The input.</param>
        /// <param name="provider">The provider.</param>
        /// <exception cref="FormatException">Thrown if the input has an invalid format.</exception>
        /// <returns>A <see cref="ForceTimeLength" />.</returns>
        public static ForceTimeLength Parse(string input, IFormatProvider provider = null)
        {
            return Parse(input, provider, null);
        }

        /// <summary>The parse.</summary>
        /// <param name="input">The input.</param>
        /// <param name="unitProvider">The unit provider.</param>
        /// <exception cref="FormatException">Thrown if the input has an invalid format.</exception>
        /// <returns>A <see cref="ForceTimeLength" />.</returns>
        public static ForceTimeLength Parse(string input, IUnitProvider unitProvider)
        {
            // A null unitProvider gives a null culture, which Parse resolves to
            // UnitProvider.Default.
            return Parse(input, unitProvider?.Culture, unitProvider);
        }

        /// <summary>The try parse.</summary>
        /// <param name="input">The input.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="unitProvider">The unit provider.</param>
        /// <param name="result">The result.</param>
        /// <returns>Returns true if successful.</returns>
        public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out ForceTimeLength result)
        {
            if (unitProvider == null)
            {
                unitProvider = provider as IUnitProvider ?? UnitProvider.Default;
            }

            // Same resolution as Parse; failure returns false and does not throw.
            return unitProvider.TryParse<ForceTimeLength>(input, provider, out result);
        }

        /// <summary>The parse json.</summary>
        /// <param name="input">The input.</param>
        /// <returns>A <see cref="ForceTimeLength" />.</returns>
        public static ForceTimeLength ParseJson(string input)
        {
            // Invariant culture makes the decimal point independent of the machine culture.
            return Parse(
                input, 
#pragma warning disable CA1305 // Specify IFormatProvider - all files use this pattern
                CultureInfo.InvariantCulture);
#pragma warning restore CA1305 // Specify IFormatProvider
        }

        /// <summary>The op_ addition.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="ForceTimeLength" />.</returns>
        public static ForceTimeLength operator +(ForceTimeLength x, ForceTimeLength y)
        {
            return new ForceTimeLength(x.Value + y.Value);
        }

        /// <summary>The multiply.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="z">The z.</param>
        /// <returns>A <see cref="ForceTimeLength" />.</returns>
        public static ForceTimeLength Multiply(Force x, Time y, Length z)
        {
            // The product of all three values: 10 N, 2 s and 4 m give 80. Any zero factor gives
            // zero, and a product beyond the double range gives infinity.
            return new ForceTimeLength(x.Value * y.Value * z.Value);
        }

        /// <summary>The op_ division.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="ForceTimeLength" />.</returns>
        public static ForceTimeLength operator /(ForceTimeLength x, double y)
        {
            // A zero divisor gives infinity or NaN, not an exception.
            return new ForceTimeLength(x.Value / y);
        }

        /// <summary>The op_ division.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="double" />.</returns>
        public static double operator /(ForceTimeLength x, ForceTimeLength y)
        {
            // Unitless ratio: 8 N*s*m divided by 2 N*s*m gives 4.
            return x.Value / y.Value;
        }

        /// <summary>The op_ equality.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public static bool operator ==(ForceTimeLength x, ForceTimeLength y)
        {
            // double.Equals counts NaN as equal to NaN, unlike the ordering operators, which all
            // return false when a NaN is involved.
            return x.Value.Equals(y.Value);
        }

        /// <summary>The op_ greater than.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public static bool operator >(ForceTimeLength x, ForceTimeLength y)
        {
            return x.Value > y.Value;
        }

        /// <summary>The op_ greater than or equal.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public static bool operator >=(ForceTimeLength x, ForceTimeLength y)
        {
            return x.Value >= y.Value;
        }

        /// <summary>The op_ inequality.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public static bool operator !=(ForceTimeLength x, ForceTimeLength y)
        {
            return !x.Value.Equals(y.Value);
        }

        /// <summary>The op_ less than.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public static bool operator <(ForceTimeLength x, ForceTimeLength y)
        {
            return x.Value < y.Value;
        }

        /// <summary>The op_ less than or equal.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public static bool operator <=(ForceTimeLength x, ForceTimeLength y)
        {
            return x.Value <= y.Value;
        }

        /// <summary>The op_ multiply.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="ForceTimeLength" />.</returns>
        public static ForceTimeLength operator *(double x, ForceTimeLength y)
        {
            return new ForceTimeLength(x * y.Value);
        }

        /// <summary>The op_ multiply.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="ForceTimeLength" />.</returns>
        public static ForceTimeLength operator *(ForceTimeLength x, double y)
        {
            return new ForceTimeLength(x.Value * y);
        }

        /// <summary>The op_ subtraction.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="ForceTimeLength" />.</returns>
        public static ForceTimeLength operator -(ForceTimeLength x, ForceTimeLength y)
        {
            return new ForceTimeLength(x.Value - y.Value);
        }

        /// <summary>The op_ unary plus.</summary>
        /// <param name="x">The x.</param>
        /// <returns>A <see cref="ForceTimeLength" />.</returns>
        public static ForceTimeLength operator +(ForceTimeLength x)
        {
            return new ForceTimeLength(x.Value);
        }

        /// <summary>The op_ unary negation.</summary>
        /// <param name="x">The x.</param>
        /// <returns>A <see cref="ForceTimeLength" />.</returns>
        public static ForceTimeLength operator -(ForceTimeLength x)
        {
            return new ForceTimeLength(-x.Value);
        }

        /// <summary>The compare to.</summary>
        /// <param name="other">The other.</param>
        /// <returns>A <see cref="int" />.</returns>
        public int CompareTo(ForceTimeLength other)
        {
            return this.Value.CompareTo(other.Value);
        }

        /// <summary>The compare to.</summary>
        /// <param name="obj">The obj.</param>
        /// <returns>A <see cref="int" />.</returns>
        public int CompareTo(object obj)
        {
            // Null or an object of another type makes the unboxing throw.
            return this.CompareTo((ForceTimeLength)obj);
        }

        /// <summary>The convert to.</summary>
        /// <param name="unit">The unit.</param>
        /// <returns>A <see cref="double" />.</returns>
        double IQuantity.ConvertTo(IQuantity unit)
        {
            // A unit of another quantity type throws InvalidCastException.
            return this.ConvertTo((ForceTimeLength)unit);
        }

        /// <summary>The convert to.</summary>
        /// <param name="unit">The unit.</param>
        /// <returns>A <see cref="double" />.</returns>
        public double ConvertTo(ForceTimeLength unit)
        {
            // Count of the given unit in this value: 5 converted to NewtonSecondMeter gives 5.
            return this.Value / unit.Value;
        }

        /// <summary>The equals.</summary>
        /// <param name="obj">The obj.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public override bool Equals(object obj)
        {
            // Other types, even with an equal Value, are never equal.
            return obj is ForceTimeLength && Equals((ForceTimeLength)obj);
        }

        /// <summary>The equals.</summary>
        /// <param name="other">The other.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public bool Equals(ForceTimeLength other)
        {
            return this.Value.Equals(other.Value);
        }

        /// <summary>The get hash code.</summary>
        /// <returns>A <see cref="int" />.</returns>
        public override int GetHashCode()
        {
            // Hashes only Value, matching Equals.
            return this.Value.GetHashCode();
        }

        /// <summary>The multiply by.</summary>
        /// <param name="x">The x.</param>
        /// <returns>A <see cref="IQuantity" />.</returns>
        public IQuantity MultiplyBy(double x)
        {
            // Returns the scaled copy boxed as IQuantity.
            return this * x;
        }

        /// <summary>The add.</summary>
        /// <param name="x">The x.</param>
        /// <exception cref="InvalidOperationException">Can only add quantities of the same types.</exception>
        /// <returns>The <see cref="IQuantity"/>.</returns>
        public IQuantity Add(IQuantity x)
        {
            // Only the runtime type is checked. Values add directly because each instance stores
            // its value in N*s*m.
            if (!(x is ForceTimeLength))
            {
                throw new InvalidOperationException("Can only add quantities of the same types.");
            }

            return new ForceTimeLength(this.Value + x.Value);
        }

        /// <summary>The set from string.</summary>
        /// <param name="s">The s.</param>
        /// <param name="provider">The provider.</param>
        public void SetFromString(string s, IUnitProvider provider)
        {
            // A FormatException from Parse leaves Value unchanged, since assignment comes after
            // parsing.
            this.Value = ForceTimeLength.Parse(s, provider).Value;
        }

        /// <summary>The to string.</summary>
        /// <returns>A <see cref="string" />.</returns>
        public override string ToString()
        {
            // UnitProvider.Default acts as both format provider and unit provider here.
            return ToString(null, UnitProvider.Default);
        }

        /// <summary>The to string.</summary>
        /// <param name="format">The format.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <returns>A <see cref="string" />.</returns>
        public string ToString(string format, IFormatProvider formatProvider = null)
        {
            // A format provider that is also a unit provider is used for the unit text too.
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

            // The unit provider decides the unit and symbol in the output.
            return unitProvider.Format(format, formatProvider, this);
        }

        XmlSchema IXmlSerializable.GetSchema() => null;

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // "R" keeps full double precision, and the value is written in N*s*m with no unit
            // text.
            writer.WriteString(this.Value.ToString("R", CultureInfo.InvariantCulture));
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            var input = reader.ReadElementContentAsString();
            // A bare invariant number is read directly. Anything else goes through unit-aware
            // Parse, which throws FormatException on failure.
            if (double.TryParse(input, NumberStyles.Float, CultureInfo.InvariantCulture, out var v))
            {
                this.Value = v;
            }
            else
            {
                this.Value = ForceTimeLength.Parse(input, CultureInfo.InvariantCulture).Value;
            }
        }

        /// <summary>
        /// Gets a <see cref="ForceTimeLength" /> with value 1 N*s*m<br />
        /// Alias: NewtonSecondMeter.
        /// </summary>
        [Unit("N*s*m", true)]
        public static ForceTimeLength NewtonSecondMeter { get; } = new ForceTimeLength(1);
    }
}
