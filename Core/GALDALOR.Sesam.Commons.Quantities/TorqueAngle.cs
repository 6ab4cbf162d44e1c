/*
 * TorqueAngle stores a single double measured in N*m*rad and is a quantity type. Parsing and
 * formatting are handed to an IUnitProvider, chosen in this order: an explicit unit provider, then
 * the format provider if it is also a unit provider, then UnitProvider.Default. Arithmetic,
 * equality and comparison work directly on the raw doubles. XML stores the plain invariant number
 * and falls back to unit-aware parsing when reading text that is not a plain number.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.Quantities
{
    /// <summary>
    /// Torque/Angle.
    /// </summary>
    [DataContract]
    public struct TorqueAngle : IQuantity<TorqueAngle>, IQuantity, IComparable, IFormattable, IXmlSerializable, IEquatable<TorqueAngle>, IComparable<TorqueAngle>
    {
        public TorqueAngle(double value)
            : this()
        {
            Value = value;
        }

        public TorqueAngle(string value, IUnitProvider unitProvider = null)
            : this()
        {
            // The argument has type IUnitProvider, so the Parse(string, IUnitProvider) overload
            // runs and parses with that provider's Culture.
            Value = Parse(value, unitProvider ?? UnitProvider.Default).Value;
        }

        public double Value { get; private set; }

        [Unit("N*m*rad", true)]
        public static TorqueAngle NewtonMetreRadian { get; } = new TorqueAngle(1d);

        public static TorqueAngle Parse(string input, IFormatProvider provider, IUnitProvider unitProvider = null)
        {
            if (unitProvider == null)
            {
                unitProvider = provider as IUnitProvider ?? UnitProvider.Default;
            }

            TorqueAngle value;
            // A null input provider is passed through unchanged, so the unit provider decides
            // which culture applies.
            if (!unitProvider.TryParse(input, provider, out value))
            {
                throw new FormatException("Invalid format.");
            }

            return value;
        }

        public static TorqueAngle Parse(string input, IFormatProvider provider = null)
        {
            return Parse(input, provider, (IUnitProvider)null);
        }

        public static TorqueAngle Parse(string input, IUnitProvider unitProvider)
        {
            if (unitProvider == null)
            {
                unitProvider = UnitProvider.Default;
            }

            TorqueAngle value;
            // This overload takes its culture from the unit provider rather than from the caller.
            if (!unitProvider.TryParse(input, unitProvider.Culture, out value))
            {
                throw new FormatException("Invalid format.");
            }

            return value;
        }

        public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out TorqueAngle result)
        {
            if (unitProvider == null)
            {
                unitProvider = provider as IUnitProvider ?? UnitProvider.Default;
            }

            return unitProvider.TryParse(input, provider, out result);
        }

        public static TorqueAngle ParseJson(string input)
        {
            return Parse(input, CultureInfo.InvariantCulture);
        }

        public static TorqueAngle Multiply(Torque x, Angle y)
        {
            // Multiplies the raw values, so the result is in N*m*rad only when both inputs are in
            // their own base units.
            return new TorqueAngle(x.Value * y.Value);
        }

        public static TorqueAngle operator +(TorqueAngle x, TorqueAngle y)
        {
            return new TorqueAngle(x.Value + y.Value);
        }

        public static TorqueAngle operator /(TorqueAngle x, double y)
        {
            return new TorqueAngle(x.Value / y);
        }

        public static double operator /(TorqueAngle x, TorqueAngle y)
        {
            // Returns a plain number; dividing by a zero quantity gives infinity or NaN, following
            // double arithmetic.
            return x.Value / y.Value;
        }

        public static bool operator ==(TorqueAngle x, TorqueAngle y)
        {
            // double.Equals treats NaN as equal to NaN, so two NaN values are == here while <, >,
            // <= and >= all return false for them.
            return x.Value.Equals(y.Value);
        }

        public static bool operator >(TorqueAngle x, TorqueAngle y)
        {
            return x.Value > y.Value;
        }

        public static bool operator >=(TorqueAngle x, TorqueAngle y)
        {
            return x.Value >= y.Value;
        }

        public static bool operator !=(TorqueAngle x, TorqueAngle y)
        {
            return !x.Value.Equals(y.Value);
        }

        public static bool operator <(TorqueAngle x, TorqueAngle y)
        {
            return x.Value < y.Value;
        }

        public static bool operator <=(TorqueAngle x, TorqueAngle y)
        {
            return x.Value <= y.Value;
        }

        public static TorqueAngle operator *(double x, TorqueAngle y)
        {
            return new TorqueAngle(x * y.Value);
        }

        public static TorqueAngle operator *(TorqueAngle x, double y)
        {
            return new TorqueAngle(x.Value * y);
        }

        public static TorqueAngle operator -(TorqueAngle x, TorqueAngle y)
        {
            return new TorqueAngle(x.Value - y.Value);
        }

        public static TorqueAngle operator +(TorqueAngle x)
        {
            return new TorqueAngle(x.Value);
        }

        public static TorqueAngle operator -(TorqueAngle x)
        {
            return new TorqueAngle(-x.Value);
        }

        public int CompareTo(TorqueAngle other)
        {
            // double.CompareTo orders NaN below every other value, so sorting stays consistent
            // even with NaN present.
            return Value.CompareTo(other.Value);
        }

        public int CompareTo(object obj)
        {
            // An object of another type makes the cast throw InvalidCastException, and null throws
            // NullReferenceException on unboxing.
            return CompareTo((TorqueAngle)obj);
        }

        double IQuantity.ConvertTo(IQuantity unit)
        {
            return ConvertTo((TorqueAngle)unit);
        }

        public double ConvertTo(TorqueAngle unit)
        {
            // A quantity worth 2000 N*m*rad converted to a unit worth 1000 N*m*rad gives 2000 /
            // 1000 = 2.
            return Value / unit.Value;
        }

        public override bool Equals(object obj)
        {
            return obj is TorqueAngle && Equals((TorqueAngle)obj);
        }

        public bool Equals(TorqueAngle other)
        {
            return Value.Equals(other.Value);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public IQuantity MultiplyBy(double x)
        {
            return this * x;
        }

        public IQuantity Add(IQuantity x)
        {
            // A null argument also fails the type test and throws.
            if (!(x is TorqueAngle))
            {
                throw new InvalidOperationException("Can only add quantities of the same types.");
            }

            return new TorqueAngle(Value + x.Value);
        }

        public void SetFromString(string s, IUnitProvider provider)
        {
            // Replaces Value on this instance; because it is a struct, only the variable the call
            // is made on changes.
            Value = Parse(s, provider).Value;
        }

        public override string ToString()
        {
            // A null format with the default unit provider leaves the choice of unit and number
            // format to that provider.
            return ToString(null, UnitProvider.Default);
        }

        public string ToString(string format, IFormatProvider formatProvider = null)
        {
            var unitProvider = formatProvider as IUnitProvider ?? UnitProvider.Default;
            return ToString(format, formatProvider, unitProvider);
        }

        public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider)
        {
            if (unitProvider == null)
            {
                unitProvider = formatProvider as IUnitProvider ?? UnitProvider.Default;
            }

            // All text output goes through the unit provider, which picks the unit and formats the
            // number.
            return unitProvider.Format(format, formatProvider, this);
        }

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // The raw base-unit number is written with round-trip formatting, with no unit text.
            writer.WriteString(Value.ToString("R", CultureInfo.InvariantCulture));
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            var s = reader.ReadElementContentAsString();
            double value;
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                Value = value;
                return;
            }

            // CultureInfo is passed as the format provider, so UnitProvider.Default handles unit
            // text such as a value with a unit suffix.
            Value = Parse(s, CultureInfo.InvariantCulture).Value;
        }

        #endregion
    }
}
