/*
 * Wraps one double as a force·time²·length quantity and gives it arithmetic, comparison, equality,
 * unit conversion, text parsing, formatting and XML serialization. Every operator and method works
 * on the raw Value. Units matter only in two places: the IUnitProvider used for parsing and
 * formatting, and the unit instances whose Value ConvertTo divides by. The Parse, TryParse and
 * ToString overloads each funnel into one method. That method picks the unit provider in this
 * order: an explicit argument, then a format provider that is also an IUnitProvider, then
 * UnitProvider.Default. XML holds only the bare number, but reading also accepts any text that
 * Parse accepts.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
#region

using QuantityTypes;
#endregion

namespace GALDALOR.Sesam.Commons.Quantities
{
    #region

    #endregion

    /// <summary>
    ///   Force*time*time*length
    /// </summary>
    [DataContract]
    public struct ForceTimeSquaredLength : IQuantity<ForceTimeSquaredLength>, IXmlSerializable
    {
        public ForceTimeSquaredLength(double value)
        {
            Value = value;
        }

        /// <summary>
        /// Parses the text with the given unit provider, or the default one when none is given. If
        /// the provider rejects the string, the constructor throws FormatException.
        /// </summary>
        public ForceTimeSquaredLength(string value, IUnitProvider unitProvider = null)
        {
            Value = Parse(value, unitProvider ?? UnitProvider.Default).Value;
        }

        #region Unit Types

        /// <summary>
        /// The base unit has Value 1.0, so ConvertTo against it returns the raw Value unchanged.
        /// </summary>
        [Unit("N*s^2*m", true)]
        public static ForceTimeSquaredLength NewtonSecondSquaredMeter { get; } = new ForceTimeSquaredLength(1.0);

        #endregion

        #region Properties

        /// <summary>
        /// This is the only state. The private setter is also used by SetFromString and ReadXml,
        /// which change the struct in place.
        /// </summary>
        public double Value { get; private set; }

        #endregion

        #region Static Methods

        /// <summary>
        /// Every other Parse overload ends up here.
        /// </summary>
        public static ForceTimeSquaredLength Parse(string input, IFormatProvider provider, IUnitProvider
			unitProvider = null)
        {
	        // A missing unit provider falls back first to a format provider that also implements
	        // IUnitProvider, then to UnitProvider.Default.
	        unitProvider = unitProvider ?? (provider as IUnitProvider) ?? UnitProvider.Default;
            if (!unitProvider.TryParse(input, provider, out ForceTimeSquaredLength parsedValue))
            {
                // Turns the provider's false result into an exception; callers that want no
                // exception should use TryParse.
                throw new FormatException("Invalid format.");
            }

            return parsedValue;
        }

        public static ForceTimeSquaredLength Parse(string input, IFormatProvider provider = null)
        {
            return Parse(input, provider, null);
        }

        /// <summary>
        /// A null unitProvider passes a null culture along, and the central Parse then falls back
        /// to UnitProvider.Default for units.
        /// </summary>
        public static ForceTimeSquaredLength Parse(string input, IUnitProvider unitProvider)
        {
            return Parse(input, unitProvider?.Culture, unitProvider);
        }

        /// <summary>
        /// Uses the same provider fallback as Parse but reports failure through the return value;
        /// result holds whatever the provider assigns.
        /// </summary>
        public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out
			ForceTimeSquaredLength result)
        {
	        unitProvider = unitProvider ?? (provider as IUnitProvider) ?? UnitProvider.Default;
            return unitProvider.TryParse(input, provider, out result);
        }

        /// <summary>
        /// Fixing the invariant culture makes a decimal point read the same way on every machine;
        /// units still come from UnitProvider.Default.
        /// </summary>
        public static ForceTimeSquaredLength ParseJson(string input)
        {
            return Parse(input, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Operators
        #region Explicit Operators
        #endregion
        #region Implicit Operators
        #endregion
        #region Binary Operators
        public static ForceTimeSquaredLength operator +(ForceTimeSquaredLength x, ForceTimeSquaredLength y)
        {
            return new ForceTimeSquaredLength(x.Value + y.Value);
        }

        /// <summary>
        /// Multiplies the raw Values as force times time squared times length. For example, 2, 3
        /// and 4 give 2 * 9 * 4 = 72.
        /// </summary>
        public static ForceTimeSquaredLength Multiply(Force x, Time y, Length l)
        {
            return new ForceTimeSquaredLength(x.Value * Math.Pow(y.Value, 2) * l.Value);
        }

        /// <summary>
        /// Dividing by zero follows double rules and gives infinity or NaN instead of throwing.
        /// </summary>
        public static ForceTimeSquaredLength operator /(ForceTimeSquaredLength x, double y)
        {
            return new ForceTimeSquaredLength(x.Value / y);
        }

        /// <summary>
        /// Returns the ratio of two values of this type as a plain number, the same result as
        /// ConvertTo.
        /// </summary>
        public static double operator /(ForceTimeSquaredLength x, ForceTimeSquaredLength y)
        {
            return x.Value / y.Value;
        }

        #endregion

        #region Logical Operators

        /// <summary>
        /// Uses double.Equals rather than ==, so two NaN values count as equal here, while &gt;,
        /// &gt;=, &lt; and &lt;= on NaN all return false.
        /// </summary>
        public static bool operator ==(ForceTimeSquaredLength x, ForceTimeSquaredLength y)
        {
            return x.Value.Equals(y.Value);
        }

        public static bool operator >(ForceTimeSquaredLength x, ForceTimeSquaredLength y)
        {
            return x.Value > y.Value;
        }


        public static bool operator >=(ForceTimeSquaredLength x, ForceTimeSquaredLength y)
        {
            return x.Value >= y.Value;
        }

        public static bool operator !=(ForceTimeSquaredLength x, ForceTimeSquaredLength y)
        {
            return !x.Value.Equals(y.Value);
        }

        public static bool operator <(ForceTimeSquaredLength x, ForceTimeSquaredLength y)
        {
            return x.Value < y.Value;
        }

        public static bool operator <=(ForceTimeSquaredLength x, ForceTimeSquaredLength y)
        {
            return x.Value <= y.Value;
        }

        #endregion



        #region Unary Operators

        public static ForceTimeSquaredLength operator *(double x, ForceTimeSquaredLength y)
        {
            return new ForceTimeSquaredLength(x * y.Value);
        }

        public static ForceTimeSquaredLength operator *(ForceTimeSquaredLength x, double y)
        {
            return new ForceTimeSquaredLength(x.Value * y);
        }

        public static ForceTimeSquaredLength operator -(ForceTimeSquaredLength x, ForceTimeSquaredLength y)
        {
            return new ForceTimeSquaredLength(x.Value - y.Value);
        }

	    public static ForceTimeSquaredLength operator +(ForceTimeSquaredLength x)
	    {
		    return new ForceTimeSquaredLength(x.Value);
	    }

	    public static ForceTimeSquaredLength operator -(ForceTimeSquaredLength x)
	    {
		    return new ForceTimeSquaredLength(-x.Value);
	    }
		#endregion

		#endregion

		#region Instance Methods

		#region IComparable

		/// <summary>
		/// Follows double.CompareTo, which sorts NaN before every other value.
		/// </summary>
		public int CompareTo(ForceTimeSquaredLength other)
        {
            return Value.CompareTo(other.Value);
        }

        /// <summary>
        /// The unboxing cast throws for null or for any other type.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((ForceTimeSquaredLength) obj);
        }

        #endregion

        #region IConvertTo

        /// <summary>
        /// The cast throws InvalidCastException when unit is a different quantity type.
        /// </summary>
        double IQuantity.ConvertTo(IQuantity unit)
        {
            return ConvertTo((ForceTimeSquaredLength) unit);
        }

        /// <summary>
        /// Returns how many of unit fit into this value; for example, 6 against a unit of Value 2
        /// gives 3.
        /// </summary>
        public double ConvertTo(ForceTimeSquaredLength unit)
        {
            return Value / unit.Value;
        }

        #endregion

        #region IEquatable

        /// <summary>
        /// Checking the type first makes other types return false instead of throwing.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ForceTimeSquaredLength && Equals((ForceTimeSquaredLength) obj);
        }

        public bool Equals(ForceTimeSquaredLength other)
        {
            return Value.Equals(other.Value);
        }

        /// <summary>
        /// Hashing the double keeps the hash consistent with Equals, so equal NaN values hash
        /// alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        #endregion

        #region IMathOperations

        public IQuantity MultiplyBy(double x)
        {
            return this * x;
        }

        /// <summary>
        /// Accepts only this struct type; any other IQuantity throws, even one with the same Value.
        /// </summary>
        public IQuantity Add(IQuantity x)
        {
            if (!(x is ForceTimeSquaredLength))
            {
                throw new InvalidOperationException("Can only add quantities of the same types.");
            }

            return new ForceTimeSquaredLength(Value + x.Value);
        }

        #endregion

        #region ISetFromString

        /// <summary>
        /// Overwrites Value in place. Because this is a struct, calling it on a copy, such as a
        /// value returned from a property, leaves the original unchanged. Bad text throws
        /// FormatException.
        /// </summary>
        public void SetFromString(string s, IUnitProvider provider)
        {
            Value = Parse(s, provider).Value;
        }

		#endregion

		#region Object

		/// <summary>
		/// Passes UnitProvider.Default as the format provider, and the next overload casts it to
		/// IUnitProvider for units.
		/// </summary>
		public override string ToString()
		{
			return ToString(null, UnitProvider.Default);
		}

		public string ToString(string format, IFormatProvider formatProvider = null)
		{
			IUnitProvider unitProvider = (formatProvider as IUnitProvider) ?? UnitProvider.Default;
			return ToString(format, formatProvider, unitProvider);
		}

		/// <summary>
		/// Resolves the unit provider as Parse does and leaves the layout of the text to its Format
		/// method.
		/// </summary>
		public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider)
		{
			unitProvider = unitProvider ?? (formatProvider as IUnitProvider) ?? UnitProvider.Default;
			return unitProvider.Format(format, formatProvider, this);
		}

		#endregion



		#region IXmlSerializable

		XmlSchema IXmlSerializable.GetSchema() => null;

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			// Writes only the number, without a unit, in round-trip "R" format and invariant
			// culture, so ReadXml gets back the exact same double.
			writer.WriteString(Value.ToString("R", CultureInfo.InvariantCulture));
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			string element = reader.ReadElementContentAsString();
			// Fast path for the bare number that WriteXml produces.
			if (double.TryParse(element, NumberStyles.Float, CultureInfo.InvariantCulture, out var n))
			{
				Value = n;
				return;
			}

			// Other text, such as a number with a unit, goes to Parse with the invariant culture;
			// text it cannot read throws FormatException.
			Value = Parse(element, CultureInfo.InvariantCulture).Value;
		}

		#endregion
		#endregion
	}
}
