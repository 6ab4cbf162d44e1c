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
    /// ForceTimeDividedByLength Quantity.<br />
    /// Base Quantities: Time, Length, Force<br />
    /// Code: ForceTimeDividedByLength<br />
    /// Standard metric unit: N*s/m<br />
    /// </summary>
    [DataContract]
    public struct ForceTimeDividedByLength : IQuantity<ForceTimeDividedByLength>, IXmlSerializable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ForceTimeDividedByLength" /> struct with the specified value.
        /// </summary>
        /// <param name="value">The value of this quantity.</param>
        public ForceTimeDividedByLength(double value)
            : this()
        {
            this.Value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ForceTimeDividedByLength" /> struct with the specified value and optionally a
        /// unit provider.
        /// </summary>
        /// <param name="value">The value of this quantity.</param>
        /// <param name="unitProvider">The unit provider. The default is the <see cref="UnitProvider.Default" />.</param>
        public ForceTimeDividedByLength(string value, IUnitProvider unitProvider = null)
            : this()
        {
            // A null unitProvider falls back to UnitProvider.Default. Text that does not parse
            // throws FormatException from Parse.
            this.Value = ForceTimeDividedByLength.Parse(value, unitProvider ?? UnitProvider.Default).Value;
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
        /// <returns>A <see cref="ForceTimeDividedByLength" />.</returns>
        public static ForceTimeDividedByLength Parse(string input, IFormatProvider provider, IUnitProvider unitProvider = null)
        {
            // Resolution order: an explicit unit provider wins, then a format provider that is
            // itself a unit provider, then UnitProvider.Default.
            if (unitProvider == null)
            {
                unitProvider = provider as IUnitProvider ?? UnitProvider.Default;
            }

            ForceTimeDividedByLength result;

            // The unit provider reads the number and unit symbol, such as N*s/m. Failure throws
            // here rather than returning a default value.
            if (!unitProvider.TryParse<ForceTimeDividedByLength>(input, provider, out result))
            {
                throw new FormatException("Invalid format.");
            }

            return result;
        }

        /// <summary>The parse.</summary>
        /// <param name="input">The input.</param>
        /// <param name="provider">The provider.</param>
        /// <exception cref="FormatException">Thrown if the input has an invalid format.</exception>
        /// <returns>A <see cref="ForceTimeDividedByLength" />.</returns>
        public static ForceTimeDividedByLength Parse(string input, IFormatProvider provider = null)
        {
            return Parse(input, provider, null);
        }

        /// <summary>The parse.</summary>
        /// <param name="input">The input.</param>
        /// <param name="unitProvider">The unit provider.</param>
        /// <exception cref="FormatException">Thrown if the input has an invalid format.</exception>
        /// <returns>A <see cref="ForceTimeDividedByLength" />.</returns>
        public static ForceTimeDividedByLength Parse(string input, IUnitProvider unitProvider)
        {
            // A null unitProvider passes a null culture, and Parse then falls back to
            // UnitProvider.Default.
            return Parse(input, unitProvider?.Culture, unitProvider);
        }

        /// <summary>The try parse.</summary>
        /// <param name="input">The input.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="unitProvider">The unit provider.</param>
        /// <param name="result">The result.</param>
        /// <returns>Returns true if successful.</returns>
        public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out ForceTimeDividedByLength result)
        {
            if (unitProvider == null)
            {
                unitProvider = provider as IUnitProvider ?? UnitProvider.Default;
            }

            // This uses the same provider resolution as Parse, but failure returns false instead
            // of throwing.
            return unitProvider.TryParse<ForceTimeDividedByLength>(input, provider, out result);
        }

        /// <summary>The parse json.</summary>
        /// <param name="input">The input.</param>
        /// <returns>A <see cref="ForceTimeDividedByLength" />.</returns>
        public static ForceTimeDividedByLength ParseJson(string input)
        {
            // Invariant culture keeps the decimal point independent of the machine culture.
            return Parse(
                input, 
#pragma warning disable CA1305 // Specify IFormatProvider - all files use this pattern
                CultureInfo.InvariantCulture);
#pragma warning restore CA1305 // Specify IFormatProvider
        }

        /// <summary>The op_ addition.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="ForceTimeDividedByLength" />.</returns>
        public static ForceTimeDividedByLength operator +(ForceTimeDividedByLength x, ForceTimeDividedByLength y)
        {
            return new ForceTimeDividedByLength(x.Value + y.Value);
        }

        /// <summary>The multiply.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="z">The z.</param>
        /// <returns>A <see cref="ForceTimeDividedByLength" />.</returns>
        public static ForceTimeDividedByLength Multiply(Force x, Time y, Length z)
        {
            // Force times time divided by length: 10 N, 2 s and 4 m give 5. A zero length yields
            // infinity or NaN, not an exception.
            return new ForceTimeDividedByLength(x.Value * y.Value / z.Value);
        }

        /// <summary>The op_ division.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="ForceTimeDividedByLength" />.</returns>
        public static ForceTimeDividedByLength operator /(ForceTimeDividedByLength x, double y)
        {
            // Dividing by zero gives infinity or NaN under double arithmetic rather than throwing.
            return new ForceTimeDividedByLength(x.Value / y);
        }

        /// <summary>The op_ division.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="double" />.</returns>
        public static double operator /(ForceTimeDividedByLength x, ForceTimeDividedByLength y)
        {
            // The result is a unitless ratio: 6 N*s/m divided by 2 N*s/m gives 3.
            return x.Value / y.Value;
        }

        /// <summary>The op_ equality.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public static bool operator ==(ForceTimeDividedByLength x, ForceTimeDividedByLength y)
        {
            // double.Equals treats NaN as equal to NaN, so == and != can disagree with <, >, <=
            // and >=, which are all false when either side is NaN.
            return x.Value.Equals(y.Value);
        }

        /// <summary>The op_ greater than.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public static bool operator >(ForceTimeDividedByLength x, ForceTimeDividedByLength y)
        {
            return x.Value > y.Value;
        }

        /// <summary>The op_ greater than or equal.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public static bool operator >=(ForceTimeDividedByLength x, ForceTimeDividedByLength y)
        {
            return x.Value >= y.Value;
        }

        /// <summary>The op_ inequality.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public static bool operator !=(ForceTimeDividedByLength x, ForceTimeDividedByLength y)
        {
            return !x.Value.Equals(y.Value);
        }

        /// <summary>The op_ less than.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public static bool operator <(ForceTimeDividedByLength x, ForceTimeDividedByLength y)
        {
            return x.Value < y.Value;
        }

        /// <summary>The op_ less than or equal.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public static bool operator <=(ForceTimeDividedByLength x, ForceTimeDividedByLength y)
        {
            return x.Value <= y.Value;
        }

        /// <summary>The op_ multiply.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="ForceTimeDividedByLength" />.</returns>
        public static ForceTimeDividedByLength operator *(double x, ForceTimeDividedByLength y)
        {
            return new ForceTimeDividedByLength(x * y.Value);
        }

        /// <summary>The op_ multiply.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="ForceTimeDividedByLength" />.</returns>
        public static ForceTimeDividedByLength operator *(ForceTimeDividedByLength x, double y)
        {
            return new ForceTimeDividedByLength(x.Value * y);
        }

        /// <summary>The op_ subtraction.</summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A <see cref="ForceTimeDividedByLength" />.</returns>
        public static ForceTimeDividedByLength operator -(ForceTimeDividedByLength x, ForceTimeDividedByLength y)
        {
            return new ForceTimeDividedByLength(x.Value - y.Value);
        }

        /// <summary>The op_ unary plus.</summary>
        /// <param name="x">The x.</param>
        /// <returns>A <see cref="ForceTimeDividedByLength" />.</returns>
        public static ForceTimeDividedByLength operator +(ForceTimeDividedByLength x)
        {
            return new ForceTimeDividedByLength(x.Value);
        }

        /// <summary>The op_ unary negation.</summary>
        /// <param name="x">The x.</param>
        /// <returns>A <see cref="ForceTimeDividedByLength" />.</returns>
        public static ForceTimeDividedByLength operator -(ForceTimeDividedByLength x)
        {
            return new ForceTimeDividedByLength(-x.Value);
        }

        /// <summary>The compare to.</summary>
        /// <param name="other">The other.</param>
        /// <returns>A <see cref="int" />.</returns>
        public int CompareTo(ForceTimeDividedByLength other)
        {
            return this.Value.CompareTo(other.Value);
        }

        /// <summary>The compare to.</summary>
        /// <param name="obj">The obj.</param>
        /// <returns>A <see cref="int" />.</returns>
        public int CompareTo(object obj)
        {
            // Unboxing throws for null or for any object that is not this type.
            return this.CompareTo((ForceTimeDividedByLength)obj);
        }

        /// <summary>The convert to.</summary>
        /// <param name="unit">The unit.</param>
        /// <returns>A <see cref="double" />.</returns>
        double IQuantity.ConvertTo(IQuantity unit)
        {
            // Throws InvalidCastException when the unit is a different quantity type.
            return this.ConvertTo((ForceTimeDividedByLength)unit);
        }

        /// <summary>The convert to.</summary>
        /// <param name="unit">The unit.</param>
        /// <returns>A <see cref="double" />.</returns>
        public double ConvertTo(ForceTimeDividedByLength unit)
        {
            // The result is how many of the given unit this value holds: a value of 3 converted to
            // NewtonSecondDividedByMeter gives 3.
            return this.Value / unit.Value;
        }

        /// <summary>The equals.</summary>
        /// <param name="obj">The obj.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public override bool Equals(object obj)
        {
            // Any other type compares unequal, including other quantities with the same Value.
            return obj is ForceTimeDividedByLength && Equals((ForceTimeDividedByLength)obj);
        }

        /// <summary>The equals.</summary>
        /// <param name="other">The other.</param>
        /// <returns>A <see cref="bool" />.</returns>
        public bool Equals(ForceTimeDividedByLength other)
        {
            return this.Value.Equals(other.Value);
        }

        /// <summary>The get hash code.</summary>
        /// <returns>A <see cref="int" />.</returns>
        public override int GetHashCode()
        {
            // This stays consistent with Equals because both use only Value.
            return this.Value.GetHashCode();
        }

        /// <summary>The multiply by.</summary>
        /// <param name="x">The x.</param>
        /// <returns>A <see cref="IQuantity" />.</returns>
        public IQuantity MultiplyBy(double x)
        {
            // The result is boxed as IQuantity.
            return this * x;
        }

        /// <summary>The add.</summary>
        /// <param name="x">The x.</param>
        /// <exception cref="InvalidOperationException">Can only add quantities of the same types.</exception>
        /// <returns>The <see cref="IQuantity"/>.</returns>
        public IQuantity Add(IQuantity x)
        {
            // Only the runtime type is checked. Values can be added directly because every
            // instance stores its value in N*s/m.
            if (!(x is ForceTimeDividedByLength))
            {
                throw new InvalidOperationException("Can only add quantities of the same types.");
            }

            return new ForceTimeDividedByLength(this.Value + x.Value);
        }

        /// <summary>The set from string.</summary>
        /// <param name="s">The s.</param>
        /// <param name="provider">The provider.</param>
        public void SetFromString(string s, IUnitProvider provider)
        {
            // Value is assigned only after parsing succeeds, so a FormatException leaves it
            // unchanged.
            this.Value = ForceTimeDividedByLength.Parse(s, provider).Value;
        }

        /// <summary>The to string.</summary>
        /// <returns>A <see cref="string" />.</returns>
        public override string ToString()
        {
            // UnitProvider.Default serves as both the format provider and the unit provider.
            return ToString(null, UnitProvider.Default);
        }

        /// <summary>The to string.</summary>
        /// <param name="format">The format.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <returns>A <see cref="string" />.</returns>
        public string ToString(string format, IFormatProvider formatProvider = null)
        {
            // A format provider that is also a unit provider supplies the unit text as well.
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

            // Formatting, including the unit shown, is delegated to the unit provider.
            return unitProvider.Format(format, formatProvider, this);
        }

        XmlSchema IXmlSerializable.GetSchema() => null;

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // "R" writes a number that parses back to the same double. No unit is written, so the
            // text is the value in N*s/m.
            writer.WriteString(this.Value.ToString("R", CultureInfo.InvariantCulture));
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            var input = reader.ReadElementContentAsString();
            // Plain invariant numbers, as WriteXml writes them, are read directly. Other text,
            // such as a number with a unit, goes through Parse and throws FormatException if that
            // fails.
            if (double.TryParse(input, NumberStyles.Float, CultureInfo.InvariantCulture, out var v))
            {
                this.Value = v;
            }
            else
            {
                this.Value = ForceTimeDividedByLength.Parse(input, CultureInfo.InvariantCulture).Value;
            }
        }

        /// <summary>
        /// Gets a <see cref="ForceTimeDividedByLength" /> with value 1 N*s/m<br />
        /// Alias: NewtonSecondDividedByMeter.
        /// </summary>
        [Unit("N*s/m", true)]
        public static ForceTimeDividedByLength NewtonSecondDividedByMeter { get; } = new ForceTimeDividedByLength(1);
    }
}
