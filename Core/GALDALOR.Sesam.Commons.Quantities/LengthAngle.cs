/*
 * Holds a length·angle quantity as one double and supports arithmetic, ordering, equality,
 * conversion between the metre and foot based units, parsing, formatting and XML storage. All
 * arithmetic and comparison act on Value alone. Each unit instance carries its scale factor in
 * Value, and ConvertTo divides by it. Parsing and formatting are delegated to an IUnitProvider,
 * chosen from an explicit argument, then a format provider that implements IUnitProvider, then
 * UnitProvider.Default. XML keeps the bare number and reads either that or any text that Parse
 * understands.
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
    ///   Length*angle
    /// </summary>
    [DataContract]
    public struct LengthAngle : IQuantity<LengthAngle>, IXmlSerializable
    {
        public LengthAngle(double value)
        {
            Value = value;
        }

        /// <summary>
        /// Delegates to Parse with the given or default unit provider, so unreadable text makes
        /// construction throw FormatException.
        /// </summary>
        public LengthAngle(string value, IUnitProvider unitProvider = null)
        {
            Value = Parse(value, unitProvider ?? UnitProvider.Default).Value;
        }

        #region Unit Types

        /// <summary>
        /// The reference unit with factor 1.0; a value converted to it returns Value itself.
        /// </summary>
        [Unit("m*rad", true)]
        public static LengthAngle MetreRadian { get; } = new LengthAngle(1.0);

		/// <summary>
		/// Scale factor relative to MetreRadian. For example, a value of 0.6096 converted to
		/// FootRadian gives 0.6096 / 0.3048 = 2.
		/// </summary>
		[Unit("ft*rad", false)]
		public static LengthAngle FootRadian { get; } = new LengthAngle(0.3048);

        #endregion

        #region Properties

        /// <summary>
        /// The single stored number. It is settable from inside the struct so that SetFromString
        /// and ReadXml can fill it in place.
        /// </summary>
        public double Value { get; private set; }

        #endregion

        #region Static Methods

        /// <summary>
        /// The other Parse overloads all land here.
        /// </summary>
        public static LengthAngle Parse(string input, IFormatProvider provider,
            IUnitProvider unitProvider = null)
        {
	        // Provider order is the explicit unitProvider, then the format provider cast to
	        // IUnitProvider, then UnitProvider.Default.
	        unitProvider = unitProvider ?? (provider as IUnitProvider) ?? UnitProvider.Default;
            if (!unitProvider.TryParse(input, provider, out LengthAngle parsedValue))
            {
                // A false result from the provider becomes an exception here; TryParse avoids it.
                throw new FormatException("Invalid format.");
            }

            return parsedValue;
        }

        public static LengthAngle Parse(string input, IFormatProvider provider = null)
        {
            return Parse(input, provider, null);
        }

        /// <summary>
        /// The culture comes from the unit provider itself; when that is null, a null culture goes
        /// on and the default unit provider is used.
        /// </summary>
        public static LengthAngle Parse(string input, IUnitProvider unitProvider)
        {
            return Parse(input, unitProvider?.Culture, unitProvider);
        }

        public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out
			LengthAngle result)
        {
	        // Same fallback as Parse, but failure is returned as false instead of thrown.
	        unitProvider = unitProvider ?? (provider as IUnitProvider) ?? UnitProvider.Default;
            return unitProvider.TryParse(input, provider, out result);
        }

        public static LengthAngle ParseJson(string input)
        {
            // Invariant culture keeps number text independent of machine settings; units still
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
        public static LengthAngle operator +(LengthAngle x, LengthAngle y)
        {
            return new LengthAngle(x.Value + y.Value);
        }

        /// <summary>
        /// The raw Values are multiplied; for example, 3 and 0.5 give 1.5.
        /// </summary>
        public static LengthAngle Multiply(Length x, Angle y)
        {
            return new LengthAngle(x.Value * y.Value);
        }

        /// <summary>
        /// A zero divisor gives infinity or NaN by double rules, with no exception.
        /// </summary>
        public static LengthAngle operator /(LengthAngle x, double y)
        {
            return new LengthAngle(x.Value / y);
        }

        /// <summary>
        /// A dimensionless ratio, identical to ConvertTo.
        /// </summary>
        public static double operator /(LengthAngle x, LengthAngle y)
        {
            return x.Value / y.Value;
        }

        #endregion

        #region Logical Operators

        /// <summary>
        /// double.Equals treats NaN as equal to NaN, which differs from the ordering operators,
        /// where any NaN comparison is false.
        /// </summary>
        public static bool operator ==(LengthAngle x, LengthAngle y)
        {
            return x.Value.Equals(y.Value);
        }

        public static bool operator >(LengthAngle x, LengthAngle y)
        {
            return x.Value > y.Value;
        }


        public static bool operator >=(LengthAngle x, LengthAngle y)
        {
            return x.Value >= y.Value;
        }

        public static bool operator !=(LengthAngle x, LengthAngle y)
        {
            return !x.Value.Equals(y.Value);
        }

        public static bool operator <(LengthAngle x, LengthAngle y)
        {
            return x.Value < y.Value;
        }

        public static bool operator <=(LengthAngle x, LengthAngle y)
        {
            return x.Value <= y.Value;
        }

        #endregion



        #region Unary Operators

        public static LengthAngle operator *(double x, LengthAngle y)
        {
            return new LengthAngle(x * y.Value);
        }

        public static LengthAngle operator *(LengthAngle x, double y)
        {
            return new LengthAngle(x.Value * y);
        }

        public static LengthAngle operator -(LengthAngle x, LengthAngle y)
        {
            return new LengthAngle(x.Value - y.Value);
        }

	    public static LengthAngle operator +(LengthAngle x)
	    {
		    return new LengthAngle(x.Value);
	    }

	    public static LengthAngle operator -(LengthAngle x)
	    {
		    return new LengthAngle(-x.Value);
	    }
		#endregion

		#endregion

		#region Instance Methods

		#region IComparable

		/// <summary>
		/// double.CompareTo places NaN below all other values.
		/// </summary>
		public int CompareTo(LengthAngle other)
        {
            return Value.CompareTo(other.Value);
        }

        /// <summary>
        /// Throws on the cast if obj is null or not a LengthAngle.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((LengthAngle) obj);
        }

        #endregion

        #region IConvertTo

        /// <summary>
        /// Only accepts a LengthAngle; the cast throws InvalidCastException for other quantity
        /// types.
        /// </summary>
        double IQuantity.ConvertTo(IQuantity unit)
        {
            return ConvertTo((LengthAngle) unit);
        }

        public double ConvertTo(LengthAngle unit)
        {
            return Value / unit.Value;
        }

        #endregion

        #region IEquatable

        /// <summary>
        /// Returns false, not an exception, for other types.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is LengthAngle && Equals((LengthAngle) obj);
        }

        public bool Equals(LengthAngle other)
        {
            return Value.Equals(other.Value);
        }

        /// <summary>
        /// Matches Equals, since both depend only on Value.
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
        /// The type test rejects other IQuantity implementations with InvalidOperationException
        /// before their Value is added.
        /// </summary>
        public IQuantity Add(IQuantity x)
        {
            if (!(x is LengthAngle))
            {
                throw new InvalidOperationException("Can only add quantities of the same types.");
            }

            return new LengthAngle(Value + x.Value);
        }

        #endregion

        #region ISetFromString

        /// <summary>
        /// Replaces Value on this instance only; calling it on a copy of the struct does not affect
        /// the original. Unreadable text throws FormatException.
        /// </summary>
        public void SetFromString(string s, IUnitProvider provider)
        {
            Value = Parse(s, provider).Value;
        }

		#endregion

		#region Object

		/// <summary>
		/// Supplies UnitProvider.Default as the format provider, which the next overload also uses
		/// as the unit provider.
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
		/// The same provider fallback as Parse, followed by the provider's Format with this value.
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
			// Stores only the number in invariant round-trip form, so the exact double survives a
			// write and read.
			writer.WriteString(Value.ToString("R", CultureInfo.InvariantCulture));
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			string element = reader.ReadElementContentAsString();
			// Reads the plain number written by WriteXml directly.
			if (double.TryParse(element, NumberStyles.Float, CultureInfo.InvariantCulture, out var n))
			{
				Value = n;
				return;
			}

			// Any other content, such as text with a unit, is parsed by the unit provider; failure
			// throws FormatException.
			Value = Parse(element, CultureInfo.InvariantCulture).Value;
		}

		#endregion
		#endregion
	}
}
