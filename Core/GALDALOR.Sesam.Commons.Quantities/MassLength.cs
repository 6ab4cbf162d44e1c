/*
 * Stores a mass·length quantity as one double and adds arithmetic, ordering, equality, unit
 * conversion, parsing, formatting and XML serialization. Arithmetic and comparison use only Value.
 * KilogramMetre is the unit with factor 1, which ConvertTo divides by. Parsing and formatting go
 * through an IUnitProvider, chosen as the explicit one, then a format provider that implements
 * IUnitProvider, then UnitProvider.Default. Unlike the sibling overloads, Parse with only a unit
 * provider first replaces a null provider with the default, so its culture always comes from a
 * real provider.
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
    ///   Mass*length
    /// </summary>
    [DataContract]
    public struct MassLength :  IQuantity<MassLength>, IXmlSerializable
    {
        public MassLength(double value)
        {
            Value = value;
        }

        /// <summary>
        /// Reads the value from text with the given or default unit provider, throwing
        /// FormatException if the text is not accepted.
        /// </summary>
        public MassLength(string value, IUnitProvider unitProvider = null)
        {
            Value = Parse(value, unitProvider ?? UnitProvider.Default).Value;
        }

        #region Unit Types

        /// <summary>
        /// The unit with factor 1.0; converting to it returns Value unchanged.
        /// </summary>
        [Unit("kg*m", true)]
        public static MassLength KilogramMetre { get; } = new MassLength(1.0);
        
        #endregion

        #region Properties

        /// <summary>
        /// The single stored number, assigned in place by SetFromString and ReadXml.
        /// </summary>
        public double Value { get; private set; }
        #endregion

        #region Static Methods

        /// <summary>
        /// All other Parse overloads end here.
        /// </summary>
        public static MassLength Parse(string input, IFormatProvider provider, IUnitProvider
			unitProvider)
        {
	        // Resolves the provider in three steps, ending at UnitProvider.Default.
	        unitProvider = unitProvider ?? (provider as IUnitProvider) ?? UnitProvider.Default;
            if (!unitProvider.TryParse(input, provider, out MassLength parsedValue))
            {
                // Provider failure surfaces as FormatException; TryParse is the non-throwing path.
                throw new FormatException("Invalid format.");
            }

            return parsedValue;
        }

        public static MassLength Parse(string input, IFormatProvider provider = null)
        {
            return Parse(input, provider, null);
        }

        public static MassLength Parse(string input, IUnitProvider unitProvider)
		{
			// Swapping in the default before reading Culture means a null argument still parses
			// with the default provider's culture rather than a null culture.
			unitProvider = unitProvider ?? UnitProvider.Default;
	        return Parse(input, unitProvider.Culture, unitProvider);
        }

        public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out
			MassLength result)
        {
	        // Same resolution as Parse; the outcome is returned rather than thrown.
	        unitProvider = unitProvider ?? (provider as IUnitProvider) ?? UnitProvider.Default;
            return unitProvider.TryParse(input, provider, out result);
        }

		/// <summary>
		/// Invariant culture fixes the decimal separator for JSON text; units come from
		/// UnitProvider.Default.
		/// </summary>
		public static MassLength ParseJson(string input) => Parse(input, CultureInfo.InvariantCulture);

        #endregion

        #region Operators
        #region Explicit Operators
        #endregion
        #region Implicit Operators
        #endregion
        #region Binary Operators
        public static MassLength operator +(MassLength x, MassLength y)
        {
            return new MassLength(x.Value + y.Value);
        }
		
        /// <summary>
        /// Multiplies the raw mass and length Values; for example, 2 and 5 give 10.
        /// </summary>
        public static MassLength Multiply(Mass x, Length y)
        {
            return new MassLength(x.Value * y.Value);
        }

        /// <summary>
        /// A zero divisor produces infinity or NaN under double rules instead of an exception.
        /// </summary>
        public static MassLength operator /(MassLength x, double y)
        {
            return new MassLength(x.Value / y);
        }

        /// <summary>
        /// Returns the ratio as a plain number, matching ConvertTo.
        /// </summary>
        public static double operator /(MassLength x, MassLength y)
        {
            return x.Value / y.Value;
        }
	    #endregion

	    #region Logical Operators

	    /// <summary>
	    /// double.Equals makes NaN equal to NaN here, whereas the &lt;, &gt;, &lt;= and &gt;=
	    /// operators are all false for NaN.
	    /// </summary>
	    public static bool operator ==(MassLength x, MassLength y)
        {
            return x.Value.Equals(y.Value);
        }

        public static bool operator >(MassLength x, MassLength y)
        {
            return x.Value > y.Value;
        }



        public static bool operator >=(MassLength x, MassLength y)
        {
            return x.Value >= y.Value;
        }

        public static bool operator !=(MassLength x, MassLength y)
        {
            return !x.Value.Equals(y.Value);
        }

        public static bool operator <(MassLength x, MassLength y)
        {
            return x.Value < y.Value;
        }

        public static bool operator <=(MassLength x, MassLength y)
        {
            return x.Value <= y.Value;
        }

        #endregion
		
        #region Unary Operators

        public static MassLength operator *(double x, MassLength y)
        {
            return new MassLength(x * y.Value);
        }

        public static MassLength operator *(MassLength x, double y)
        {
            return new MassLength(x.Value * y);
        }

        public static MassLength operator -(MassLength x, MassLength y)
        {
            return new MassLength(x.Value - y.Value);
        }

	    public static MassLength operator +(MassLength x)
	    {
		    return new MassLength(x.Value);
	    }

	    public static MassLength operator -(MassLength x)
	    {
		    return new MassLength(-x.Value);
	    }
		#endregion

		#endregion

		#region Instance Methods

		#region IComparable

		/// <summary>
		/// double.CompareTo orders NaN before every number.
		/// </summary>
		public int CompareTo(MassLength other)
        {
            return Value.CompareTo(other.Value);
        }

        /// <summary>
        /// The cast fails for null or a non-MassLength argument.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((MassLength) obj);
        }

        #endregion

        #region IConvertTo

        /// <summary>
        /// A unit of another quantity type makes this cast throw InvalidCastException.
        /// </summary>
        double IQuantity.ConvertTo(IQuantity unit)
        {
            return ConvertTo((MassLength) unit);
        }

        /// <summary>
        /// Gives the count of unit in this value; for example, 8 against a unit of Value 2 gives 4.
        /// </summary>
        public double ConvertTo(MassLength unit)
        {
            return Value / unit.Value;
        }

        #endregion

        #region IEquatable

        /// <summary>
        /// Non-matching types return false because of the type test before the cast.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is MassLength && Equals((MassLength) obj);
        }

        public bool Equals(MassLength other)
        {
            return Value.Equals(other.Value);
        }

        /// <summary>
        /// Uses only Value, consistent with Equals.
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
        /// Rejects any IQuantity that is not a MassLength with InvalidOperationException before
        /// reading its Value.
        /// </summary>
        public IQuantity Add(IQuantity x)
        {
            if (!(x is MassLength))
            {
                throw new InvalidOperationException("Can only add quantities of the same types.");
            }

            return new MassLength(Value + x.Value);
        }

		#endregion

		#region ISetFromString

		/// <summary>
		/// Mutates this instance; on a struct copy the change is lost to the original. Bad text
		/// throws FormatException.
		/// </summary>
		public void SetFromString(string s, IUnitProvider provider)
		{
			Value = Parse(s, provider).Value;
		}

		#endregion

		#region Object

		/// <summary>
		/// UnitProvider.Default serves as the format provider here and is reused as the unit
		/// provider in the next overload.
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
		/// Resolves the unit provider in the same order as Parse, then defers to its Format.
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
			// Only the number is written, in invariant round-trip form, so reading it back gives
			// the identical double.
			writer.WriteString(Value.ToString("R", CultureInfo.InvariantCulture));
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
        {
            string element = reader.ReadElementContentAsString();
            // The plain number written by WriteXml is taken as is.
            if (double.TryParse(element, NumberStyles.Float, CultureInfo.InvariantCulture, out double n))
            {
                Value = n;
                return;
            }
            // Other content, such as text carrying a unit, goes through the unit provider and
            // throws FormatException if it cannot be read.
            Value = Parse(element, CultureInfo.InvariantCulture).Value;
        }

		#endregion
		#endregion
	}
}
