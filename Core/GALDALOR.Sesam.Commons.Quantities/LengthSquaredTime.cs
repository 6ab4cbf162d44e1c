/*
 * Represents a length²·time quantity as one double with arithmetic, comparison, equality,
 * conversion, parsing, formatting and XML support. The operators and comparisons look only at
 * Value. ConvertTo divides by the target unit's Value, and MeterSquaredSecond is the unit with
 * factor 1. Text goes through an IUnitProvider, resolved from the explicit argument, then from a
 * format provider that implements IUnitProvider, then from UnitProvider.Default. XML stores the
 * plain number and on reading falls back to Parse when the content is not a plain number.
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
    ///   Length*length*time
    /// </summary>
    [DataContract]
    public struct LengthSquaredTime : IQuantity<LengthSquaredTime>, IXmlSerializable
    {
        public LengthSquaredTime(double value)
        {
            Value = value;
        }

        /// <summary>
        /// Parsing through the unit provider or its default; text it cannot read makes the
        /// constructor throw FormatException.
        /// </summary>
        public LengthSquaredTime(string value, IUnitProvider unitProvider = null)
        {
            Value = Parse(value, unitProvider ?? UnitProvider.Default).Value;
        }

        #region Unit Types

        /// <summary>
        /// The base unit with Value 1.0, so converting to it returns the stored number.
        /// </summary>
        [Unit("m^2*s", true)]
        public static LengthSquaredTime MeterSquaredSecond { get; } = new LengthSquaredTime(1.0);

        #endregion

        #region Properties

        /// <summary>
        /// The only field-like state; SetFromString and ReadXml assign it on an existing instance.
        /// </summary>
        public double Value { get; private set; }

        #endregion

        #region Static Methods

        /// <summary>
        /// The common end point of all Parse overloads; unitProvider has no default here, so calls
        /// with two arguments bind to the overloads below.
        /// </summary>
        public static LengthSquaredTime Parse(string input, IFormatProvider provider, IUnitProvider
			unitProvider )
        {
	        // Falls back in order: the given unit provider, then the format provider when it also
	        // implements IUnitProvider, then UnitProvider.Default.
	        unitProvider = unitProvider ?? (provider as IUnitProvider) ?? UnitProvider.Default;
            if (!unitProvider.TryParse(input, provider, out LengthSquaredTime parsedValue))
            {
                // Reports the provider's failure as an exception; TryParse returns false instead.
                throw new FormatException("Invalid format.");
            }

            return parsedValue;
        }

        public static LengthSquaredTime Parse(string input, IFormatProvider provider = null)
        {
            return Parse(input, provider, null);
        }

        /// <summary>
        /// A null unit provider yields a null culture, and the central method then uses the default
        /// unit provider.
        /// </summary>
        public static LengthSquaredTime Parse(string input, IUnitProvider unitProvider)
        {
            return Parse(input, unitProvider?.Culture, unitProvider);
        }

        public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out
			LengthSquaredTime result)
        {
	        // Resolves the provider like Parse and forwards the provider's success flag and
	        // result.
	        unitProvider = unitProvider ?? (provider as IUnitProvider) ?? UnitProvider.Default;
            return unitProvider.TryParse(input, provider, out result);
        }

        public static LengthSquaredTime ParseJson(string input)
        {
            // Parses with invariant culture so a decimal point is read the same everywhere; units
            // come from UnitProvider.Default.
            return Parse(input, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Operators
        #region Explicit Operators
        #endregion
        #region Implicit Operators
        #endregion
        #region Binary Operators
        public static LengthSquaredTime operator +(LengthSquaredTime x, LengthSquaredTime y)
        {
            return new LengthSquaredTime(x.Value + y.Value);
        }

        /// <summary>
        /// The length Value is squared before multiplying by time; for example, 3 and 2 give 9 * 2
        /// = 18.
        /// </summary>
        public static LengthSquaredTime Multiply(Length x, Time y)
        {
            return new LengthSquaredTime(Math.Pow(x.Value, 2) * y.Value);
        }

        /// <summary>
        /// Division by zero does not throw and yields infinity or NaN.
        /// </summary>
        public static LengthSquaredTime operator /(LengthSquaredTime x, double y)
        {
            return new LengthSquaredTime(x.Value / y);
        }

        /// <summary>
        /// Gives a plain ratio, equal to ConvertTo with y as the unit.
        /// </summary>
        public static double operator /(LengthSquaredTime x, LengthSquaredTime y)
        {
            return x.Value / y.Value;
        }

        #endregion

        #region Logical Operators

        /// <summary>
        /// Relies on double.Equals, so NaN == NaN is true here, although &lt;, &gt;, &lt;= and
        /// &gt;= return false whenever either side is NaN.
        /// </summary>
        public static bool operator ==(LengthSquaredTime x, LengthSquaredTime y)
        {
            return x.Value.Equals(y.Value);
        }

        public static bool operator >(LengthSquaredTime x, LengthSquaredTime y)
        {
            return x.Value > y.Value;
        }


        public static bool operator >=(LengthSquaredTime x, LengthSquaredTime y)
        {
            return x.Value >= y.Value;
        }

        public static bool operator !=(LengthSquaredTime x, LengthSquaredTime y)
        {
            return !x.Value.Equals(y.Value);
        }

        public static bool operator <(LengthSquaredTime x, LengthSquaredTime y)
        {
            return x.Value < y.Value;
        }

        public static bool operator <=(LengthSquaredTime x, LengthSquaredTime y)
        {
            return x.Value <= y.Value;
        }

        #endregion



        #region Unary Operators

        public static LengthSquaredTime operator *(double x, LengthSquaredTime y)
        {
            return new LengthSquaredTime(x * y.Value);
        }

        public static LengthSquaredTime operator *(LengthSquaredTime x, double y)
        {
            return new LengthSquaredTime(x.Value * y);
        }

        public static LengthSquaredTime operator -(LengthSquaredTime x, LengthSquaredTime y)
        {
            return new LengthSquaredTime(x.Value - y.Value);
        }

	    public static LengthSquaredTime operator +(LengthSquaredTime x)
	    {
		    return new LengthSquaredTime(x.Value);
	    }

	    public static LengthSquaredTime operator -(LengthSquaredTime x)
	    {
		    return new LengthSquaredTime(-x.Value);
	    }
		#endregion

		#endregion

		#region Instance Methods

		#region IComparable

		/// <summary>
		/// Uses double ordering, where NaN sorts lowest.
		/// </summary>
		public int CompareTo(LengthSquaredTime other)
        {
            return Value.CompareTo(other.Value);
        }

        /// <summary>
        /// obj must be a boxed LengthSquaredTime; null or another type makes the cast throw.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((LengthSquaredTime) obj);
        }

        #endregion

        #region IConvertTo

        /// <summary>
        /// Throws InvalidCastException when unit is some other quantity type.
        /// </summary>
        double IQuantity.ConvertTo(IQuantity unit)
        {
            return ConvertTo((LengthSquaredTime) unit);
        }

        /// <summary>
        /// Returns this value expressed as a multiple of unit; for example, 10 against a unit of
        /// Value 4 gives 2.5.
        /// </summary>
        public double ConvertTo(LengthSquaredTime unit)
        {
            return Value / unit.Value;
        }

        #endregion

        #region IEquatable

        /// <summary>
        /// A type check guards the cast, so mismatched objects just compare unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is LengthSquaredTime && Equals((LengthSquaredTime) obj);
        }

        public bool Equals(LengthSquaredTime other)
        {
            return Value.Equals(other.Value);
        }

        /// <summary>
        /// Depends only on Value, in line with Equals.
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
        /// Only the same struct may be added; another IQuantity raises InvalidOperationException
        /// even when its Value would fit.
        /// </summary>
        public IQuantity Add(IQuantity x)
        {
            if (!(x is LengthSquaredTime))
            {
                throw new InvalidOperationException("Can only add quantities of the same types.");
            }

            return new LengthSquaredTime(Value + x.Value);
        }

        #endregion

        #region ISetFromString

        /// <summary>
        /// Assigns Value in place, so it only has an effect when called on the stored struct, not
        /// on a copy. Unreadable input throws FormatException.
        /// </summary>
        public void SetFromString(string s, IUnitProvider provider)
        {
            Value = Parse(s, provider).Value;
        }

		#endregion

		#region Object

		/// <summary>
		/// Uses UnitProvider.Default as the format provider, and the next overload also takes it as
		/// the unit provider.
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
		/// Chooses the unit provider as Parse does and lets its Format method produce the text.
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
			// The output is just the number in round-trip "R" form with invariant culture; no unit
			// is written.
			writer.WriteString(Value.ToString("R", CultureInfo.InvariantCulture));
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			string element = reader.ReadElementContentAsString();
			// Takes the quick route for the plain number that WriteXml emits.
			if (double.TryParse(element, NumberStyles.Float, CultureInfo.InvariantCulture, out var n))
			{
				Value = n;
				return;
			}

			// Text that is not a bare number, for example one with a unit, is parsed by the unit
			// provider; failure throws FormatException.
			Value = Parse(element, CultureInfo.InvariantCulture).Value;
		}

		#endregion
		#endregion
	}
}
