using System.Globalization;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace QuantityTypes;

/// <summary>
/// A stress value always held in pascals. It follows the same parsing, comparison and XML rules as
/// Force_.
/// </summary>
public struct Stress_ : IQuantity<Stress_>, IQuantity, IComparable, IFormattable, IXmlSerializable, IEquatable<Stress_>, IComparable<Stress_>
{
    private double value;

    /// <summary>
    /// Initializes an instance of this type.
    /// </summary>
    public Stress_(double value)
    {
        this.value = value;
    }

    /// <summary>
    /// Initializes an instance of this type.
    /// </summary>
    public Stress_(string value, IUnitProvider unitProvider = null)
    {
        // Goes through Parse(string, IUnitProvider), so numbers are read in the unit provider's
        // Culture rather than the current thread culture.
        this.value = Stress_.Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    /// <summary>
    /// Gets the value, represented in SI units. See also <see cref="Stress_.Pascal"/>.
    /// </summary>
    public double Value
    {
        get { return value; }
    }

    /// <summary>Converts the string representation of a quantity to its quantity equivalent using the specified culture-specific format and unit provider.</summary>
    /// <param name="input">A string that specifies the quantity to convert.</param>
    /// <param name="provider">An object that supplies culture-specific value format information.</param>
    /// <param name="unitProvider">An object that supplies units. If <see langword="null" /> and <paramref name="provider"/> is a <see cref="IUnitProvider"/> then that value is used instead.</param>
    /// <exception cref="FormatException"><paramref name="input"/> does not contain a valid string representation of a quantity.</exception>
    /// <exception cref="ArgumentNullException"><paramref name="input"/> is <see langword="null" />.</exception>
    /// <example>
    /// An example of <paramref name="input"/> is "3.4 m"
    /// </example>
    /// <returns>An object that is equivalent to value, as specified by <paramref name="input"/> and <paramref name="provider"/>. </returns>
    public static Stress_ Parse(string input, IFormatProvider provider, IUnitProvider unitProvider)
    {
        if (input == null)
        {
            throw new ArgumentNullException("input");
        }

        // Lookup order is the explicit unitProvider, then provider if it is also an IUnitProvider,
        // then UnitProvider.Default.
        unitProvider = unitProvider
                      ?? provider as IUnitProvider
                      ?? UnitProvider.Default;
        Stress_ result;
        if (unitProvider.TryParse(input, provider, out result))
        {
            return result;
        }

        throw new FormatException("Invalid format.");
    }

    /// <summary>
    /// Converts the string representation of a quantity to its quantity equivalent using the specified culture-specific format.
    /// </summary>
    /// <param name="input">A string that specifies the quantity to convert.</param>
    /// <param name="provider">An object that supplies culture-specific value format information.</param>
    ///  <exception cref="FormatException"><paramref name="input"/> does not contain a valid string representation of a quantity.</exception>
    /// <exception cref="ArgumentNullException"><paramref name="input"/> is <see langword="null" />.</exception>
    /// <example>
    /// An example of <paramref name="input"/> is "3.4 m"
    /// </example>
    /// <returns>An object that is equivalent to value, as specified by <paramref name="input"/> and <paramref name="provider"/>. 
    /// </returns>
    public static Stress_ Parse(string input, IFormatProvider provider = null)
    {
        if (input == null)
        {
            throw new ArgumentNullException("input");
        }

        Stress_ result;
        // With a null provider, UnitProvider.Default parses and the format provider passed on is
        // null.
        if ((provider as IUnitProvider
            ?? UnitProvider.Default).TryParse(input, provider, out result))
        {
            return result;
        }

        throw new FormatException("Invalid format.");
    }

    /// <summary>Converts the string representation of a quantity to its quantity equivalent using the specified culture-specific format and unit provider.</summary>
    /// <param name="input">A string that specifies the quantity to convert.</param>
    /// <param name="unitProvider">An object that supplies units. Defaults to <see cref= "UnitProvider.Default" /> if unspecified.</param>
    /// <exception cref="FormatException"><paramref name="input"/> does not contain a valid string representation of a quantity.</exception>
    /// <exception cref="ArgumentNullException"><paramref name="input"/> is <see langword="null" />.</exception>
    /// <example>
    /// An example of <paramref name="input"/> is "3.4 m"
    /// </example>
    /// <returns>An object that is equivalent to value, as specified by <paramref name="input"/> and <paramref name="unitProvider"/>.
    /// </returns>
    public static Stress_ Parse(string input, IUnitProvider unitProvider)
    {
        if (input == null)
        {
            throw new ArgumentNullException("input");
        }

        unitProvider = unitProvider ?? UnitProvider.Default;
        Stress_ result;
        // The unit provider's own Culture is passed as the format provider, so decimal separators
        // follow the unit provider.
        if (unitProvider.TryParse(input, unitProvider.Culture, out result))
        {
            return result;
        }

        throw new FormatException("Invalid format.");
    }

    /// <summary>
    /// Converts the string representation of a number that may be followed by a unit to its quantity equivalent using the culture info contained in the specified unit provider.
    /// </summary>
    /// <param name="input">A string that specifies the quantity to convert.</param>
    /// <param name="provider">An object that supplies culture-specific value format information.</param>
    /// <param name="unitProvider">An object that supplies units. If <see langword="null" /> and <paramref name="provider"/> is a <see cref="IUnitProvider"/> then that value is used instead.</param>
    /// <param name="result">
    /// When this method returns, contains the <see cref="Stress_"/> value that represents number that may be followed by a unit contained in <paramref name="input"/>, if the conversion succeeded, or zero if the conversion failed. This parameter
    /// is passed uninitialized; any value originally supplied in result will be overwritten.
    /// </param>
    /// <returns> true if input was converted successfully; otherwise, false.</returns>
    /// <example>
    /// An example of <paramref name="input"/> is "3.4 m"
    /// </example>
    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out Stress_ result)
    {
        // Uses the same fallback as Parse, but failure returns false instead of throwing. Input
        // goes to the unit provider without the null check that Parse makes.
        if (unitProvider == null)
        {
            unitProvider = provider as IUnitProvider
                        ?? UnitProvider.Default;
        }

        return unitProvider.TryParse(input, provider, out result);
    }

    /// <summary>
    /// Parses the json.
    /// </summary>
    public static Stress_ ParseJson(string input)
    {
        // CultureInfo is not an IUnitProvider, so units come from UnitProvider.Default while
        // numbers use the invariant culture.
        return Stress_.Parse(input, CultureInfo.InvariantCulture);
    }

    /// <summary>Determines whether the specified value represents Not-a-Number (NaN) quantity.</summary>
    /// <returns>True if x is not a valid number; otherwise, false.</returns>
    /// <param name="x">A quantity.</param>
    public static bool IsNaN(Stress_ x)
    {
        return double.IsNaN(x.Value);
    }

    /// <summary>Determines whether the specified quantity evaluates to positive infinity, which is returned by the division of a non-zero positive number by zero.</summary>
    /// <returns>True if x evaluates to <see cref="T:System.Double.PositiveInfinity" />; otherwise, false.</returns>
    /// <param name="x">A quantity.</param>
    public static bool IsPositiveInfinity(Stress_ x)
    {
        return double.IsPositiveInfinity(x.Value);
    }

    /// <summary>Determines whether the specified value evaluates to negative infinity, which is returned by a division operation in which the dividend is a non-zero negative number and the divisor is zero.</summary>
    /// <returns>True if x evaluates to <see cref="T:System.Double.NegativeInfinity" />; otherwise, false.</returns>
    /// <param name="x">A number.</param>
    public static bool IsNegativeInfinity(Stress_ x)
    {
        return double.IsNegativeInfinity(x.Value);
    }
    /// <summary>Returns the result of adding one quantity to another quantity.</summary>
    /// <returns>The sum of x plus y.</returns>
    /// <param name="x">The first quantity.</param>
    /// <param name="y">The second quantity.</param>
    public static Stress_ operator +(Stress_ x, Stress_ y)
    {
        return new Stress_(x.value + y.value);
    }

    /// <summary>Divides a quantity by another quantity and returns the numeric result.</summary>
    /// <returns>The result of dividing the <paramref name="x" /> by <paramref name="y" />.</returns>
    /// <param name="x">The quantity to be divided.</param>
    /// <param name="y">The divisor.</param>
    public static Stress_ operator /(Stress_ x, double y)
    {
        // Follows double rules: dividing by zero gives an infinity, and 0 / 0 gives NaN.
        return new Stress_(x.value / y);
    }

    /// <summary>Divides a quantity by another quantity and returns the numeric result.</summary>
    /// <returns>The result of dividing the <paramref name="x" /> by <paramref name="y" />.</returns>
    /// <param name="x">The quantity to be divided.</param>
    /// <param name="y">The divisor.</param>
    public static double operator /(Stress_ x, Stress_ y)
    {
        // Returns a plain ratio: 500 MPa divided by 250 MPa gives 2.
        return x.value / y.value;
    }

    /// <summary>
    ///     <para>Tests whether two quantities are equal.</para>
    ///   </summary>
    /// <returns>true to indicate x and y are equal; otherwise, false.</returns>
    /// <param name="x">The first quantity to compare.</param>
    /// <param name="y">The second quantity to compare.</param>
    public static bool operator ==(Stress_ x, Stress_ y)
    {
        // Uses double.Equals, so NaN equals NaN and 0 equals -0 here. The ordering operators below
        // are all false when either side is NaN.
        return x.value.Equals(y.value);
    }

    /// <summary>
    ///     <para>Tests whether a quantity is greater than  another quantity.</para>
    ///   </summary>
    /// <returns>true to indicate that <paramref name="x" /> is greater than <paramref name="y" />; otherwise, false.</returns>
    /// <param name="x">The first quantity to compare.</param>
    /// <param name="y">The second quantity to compare.</param>
    public static bool operator >(Stress_ x, Stress_ y)
    {
        return (x.value > y.value);
    }

    /// <summary>
    ///     <para>Tests whether a quantity is greater than or equal to another quantity.</para>
    ///   </summary>
    /// <returns>true to indicate that <paramref name="x" /> is greater than or equal to <paramref name="y" />; otherwise, false.</returns>
    /// <param name="x">The first quantity to compare.</param>
    /// <param name="y">The second quantity to compare.</param>
    public static bool operator >=(Stress_ x, Stress_ y)
    {
        return (x.value >= y.value);
    }

    /// <summary>
    ///     <para>Tests whether two quantities are not equal.</para>
    ///   </summary>
    /// <returns>true to indicate that <paramref name="x" /> and <paramref name="y" /> are not equal; otherwise, false.</returns>
    /// <param name="x">The first quantity to compare.</param>
    /// <param name="y">The second quantity to compare.</param>
    public static bool operator !=(Stress_ x, Stress_ y)
    {
        return !x.value.Equals(y.value);
    }

    /// <summary>
    ///     <para>Tests whether a quantity is less than another quantity.</para>
    ///   </summary>
    /// <returns>true to indicate that <paramref name="x" /> is less than <paramref name="y" />; otherwise, false.</returns>
    /// <param name="x">The first quantity to compare.</param>
    /// <param name="y">The second quantity to compare.</param>
    public static bool operator <(Stress_ x, Stress_ y)
    {
        return (x.value < y.value);
    }

    /// <summary>
    ///     <para>Tests whether a quantity is less than or equal to another quantity.</para>
    ///   </summary>
    /// <returns>true to indicate that <paramref name="x" /> is less than or equal to <paramref name="y" />; otherwise, false.</returns>
    /// <param name="x">The first quantity to compare.</param>
    /// <param name="y">The second quantity to compare.</param>
    public static bool operator <=(Stress_ x, Stress_ y)
    {
        return x.value <= y.value;
    }

    /// <summary>
    ///     <para>Multiplies a quantity by a number and returns the result.</para>
    ///   </summary>
    /// <returns>The result of multiplying the quantity y by the number x.</returns>
    /// <param name="x">The number to multiply by.</param>
    /// <param name="y">The quantity to multiply.</param>
    public static Stress_ operator *(double x, Stress_ y)
    {
        return new Stress_(x * y.value);
    }

    /// <summary>
    ///     <para>Multiplies a quantity by a scalar value.</para>
    ///   </summary>
    /// <returns>The result of multiplying the quantity x by the scalar value y.</returns>
    /// <param name="x">The quantity to multiply.</param>
    /// <param name="y">The scalar value to multiply by.</param>
    public static Stress_ operator *(Stress_ x, double y)
    {
        return new Stress_(x.value * y);
    }

    /// <summary>Subtracts one quantity from another and returns the result.</summary>
    /// <returns>The quantity that results from subtracting <paramref name="y" /> from <paramref name="x" />.</returns>
    /// <param name="x">The quantity to be subtracted from.</param>
    /// <param name="y">The quantity to subtract.</param>
    public static Stress_ operator -(Stress_ x, Stress_ y)
    {
        return new Stress_(x.value - y.value);
    }

    /// <summary>Returns the value of the quantity. See also <see cref="Stress_.Pascal"/>.</summary>
    /// <returns>The value of the operand x.</returns>
    /// <param name="x">The quantity to return.</param>
    public static Stress_ operator +(Stress_ x)
    {
        return new Stress_(x.value);
    }

    /// <summary>Negates the quantity.</summary>
    /// <returns>The result of the x parameter multiplied by negative 1 (-1.)</returns>
    /// <param name="x">The quantity to negate</param>
    public static Stress_ operator -(Stress_ x)
    {
        return new Stress_(-x.value);
    }

    /// <summary>
    /// Compares to.
    /// </summary>
    public int CompareTo(Stress_ other)
    {
        return value.CompareTo(other.value);
    }

    /// <summary>
    /// Compares to.
    /// </summary>
    public int CompareTo(object obj)
    {
        // This is an unboxing cast. An argument of another type throws InvalidCastException, and
        // null throws NullReferenceException.
        return CompareTo((Stress_)obj);
    }

    double IQuantity.ConvertTo(IQuantity unit)
    {
        // The same cast rule applies: the unit must be a boxed Stress_.
        return ConvertTo((Stress_)unit);
    }

    /// <summary>
    /// Converts into the denominated of the unit
    /// </summary>
    public double ConvertTo(Stress_ unit)
    {
        // Gives the value in the given unit: 2.5e8 Pa converted to Megapascal gives 250, and to
        // KilopoundPerSquareInch about 36.26.
        return value / unit.Value;
    }

    /// <summary>
    /// Equals.
    /// </summary>
    public override bool Equals(object obj)
    {
        return obj is Stress_ && Equals((Stress_)obj);
    }

    /// <summary>
    /// Equals.
    /// </summary>
    public bool Equals(Stress_ other)
    {
        return value.Equals(other.value);
    }

    #pragma warning disable S2328
    /// <summary>
    /// GetHashCode.
    /// </summary>
    public override int GetHashCode()
    {
        // The hash comes from the value field, which ReadXml and SetFromString overwrite. Do not
        // change an instance while it is a key in a hash-based collection. Equal values give equal
        // hashes because both sides use double.
        return Value.GetHashCode();
    }
    #pragma warning restore S2328

    /// <summary>
    /// Multiplies by the specified value.
    /// </summary>
    public IQuantity MultiplyBy(double x)
    {
        return this * x;
    }

    /// <summary>
    /// Adds the specified quantity.
    /// </summary>
    public IQuantity Add(IQuantity x)
    {
        // Only the type is checked. Both values are already in pascals, so no unit conversion is
        // needed.
        if (!(x is Stress_))
        {
            throw new InvalidOperationException("Can only add quantities of the same types.");
        }

        return new Stress_(value + x.Value);
    }

    /// <summary>
    /// Sets from string.
    /// </summary>
    public void SetFromString(string s, IUnitProvider provider)
    {
        // Overwrites this struct in place; when called on a copy, only that copy changes.
        value = Stress_.Parse(s, provider).value;
    }

    /// <summary>
    /// Converts to string.
    /// </summary>
    public override string ToString()
    {
        // UnitProvider.Default is passed as the format provider, so it also supplies the unit
        // provider in the overload it reaches.
        return ToString(null, UnitProvider.Default);
    }

    /// <summary>
    /// Converts to string.
    /// </summary>
    public string ToString(IFormatProvider formatProvider)
    {
        var unitProvider = formatProvider as IUnitProvider
                            ?? UnitProvider.Default;
        return this.ToString(null, formatProvider, unitProvider);
    }

    /// <summary>
    /// Converts to string.
    /// </summary>
    public string ToString(string format, IFormatProvider formatProvider = null)
    {
        var unitProvider = formatProvider as IUnitProvider
                            ?? UnitProvider.Default;
        return ToString(format, formatProvider, unitProvider);
    }

    /// <summary>
    /// Converts to string.
    /// </summary>
    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider)
    {
        // A null unitProvider falls back the same way as Parse does.
        if (unitProvider == null)
        {
            unitProvider = formatProvider as IUnitProvider
                        ?? UnitProvider.Default;
        }

        return unitProvider.Format(format, formatProvider, this);
    }

    #region IXmlSerializable Members
    XmlSchema IXmlSerializable.GetSchema()
    {
        // Returning null is the usual IXmlSerializable answer; no schema is published.
        return null;
    }

    void IXmlSerializable.WriteXml(System.Xml.XmlWriter writer)
    {
        // Writes the bare number in pascals with no unit, in invariant round-trip format, so
        // ReadXml restores the exact double.
        writer.WriteString(this.Value.ToString("R", CultureInfo.InvariantCulture));
    }

    void IXmlSerializable.ReadXml(System.Xml.XmlReader reader)
    {
        var element = reader.ReadElementContentAsString();
        double d;
        // A plain number, which is what WriteXml produces, is taken as pascals. Anything else,
        // such as text with a unit, goes through Parse with the invariant culture and default
        // units, and throws FormatException if that fails.
        if (double.TryParse(element, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
        {
            this.value = d;
        }
        else
        {
            this.value = Stress_.Parse(element, CultureInfo.InvariantCulture).value;
        }
    }    
    #endregion

    /// <summary>
    /// Gets the "Pa" unit.
    /// </summary>
    [Unit("Pa", true)]
    public static Stress_ Pascal { get; } = new Stress_(1d);

    /// <summary>
    /// Gets the "kPa" unit.
    /// </summary>
    [Unit("kPa", false)]
    public static Stress_ Kilopascal { get; } = new Stress_(1000d);

    /// <summary>
    /// Gets the "MPa" unit.
    /// </summary>
    [Unit("MPa", false)]
    public static Stress_ Megapascal { get; } = new Stress_(1e6);

    /// <summary>
    /// Gets the "GPa" unit.
    /// </summary>
    [Unit("GPa", false)]
    public static Stress_ Gigapascal { get; } = new Stress_(1e9);

    /// <summary>
    /// Gets the "TPa" unit.
    /// </summary>
    [Unit("TPa", false)]
    public static Stress_ Terapascal { get; } = new Stress_(1e12);

    /// <summary>
    /// Gets the "psi" unit.
    /// </summary>
    [Unit("psi", false)]
    public static Stress_ PoundPerSquareInch { get; } = new Stress_(6894.7572931783);

    /// <summary>
    /// Gets the "ksi" unit.
    /// </summary>
    [Unit("ksi", false)]
    public static Stress_ KilopoundPerSquareInch { get; } = new Stress_(6.8947572931783e6);

    /// <summary>
    /// Gets a value representing positive infinity.
    /// </summary>
    public static Stress_ PositiveInfinity { get; } = new Stress_(double.PositiveInfinity);

    /// <summary>
    /// Gets a value representing negative infinity.
    /// </summary>
    public static Stress_ NegativeInfinity { get; } = new Stress_(double.NegativeInfinity);

    /// <summary>
    /// Gets a value representing not-a-number.
    /// </summary>
    public static Stress_ NaN { get; } = new Stress_(double.NaN);
}
