// Stand-in for the outside QuantityTypes library (no registry serves it), written from its callers:
// the quantity structs they use, each holding its value in SI units, with the units they name.
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace QuantityTypes;

/// <summary>Length, held in metres.</summary>
public partial struct Length : IQuantity<Length>, IXmlSerializable
{
    private double value;

    public Length(double value)
    {
        this.value = value;
    }

    public Length(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("m", true)]
    public static Length Metre { get; } = new Length(1);

    [Unit("mm")]
    public static Length Millimetre { get; } = new Length(1e-3);

    [Unit("cm")]
    public static Length Centimetre { get; } = new Length(1e-2);

    [Unit("km")]
    public static Length Kilometre { get; } = new Length(1e3);

    [Unit("ft")]
    public static Length Foot { get; } = new Length(0.3048);

    [Unit("in")]
    public static Length Inch { get; } = new Length(0.0254);

    public static Length FromSIUnits(double value) => new Length(value);

    public static Length Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<Length>(input, provider, unitProvider);

    public static Length Parse(string input, IFormatProvider provider = null) => Quantity.Parse<Length>(input, provider, null);

    public static Length Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<Length>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out Length result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static Length operator +(Length x, Length y) => new Length(x.value + y.value);

    public static Length operator -(Length x, Length y) => new Length(x.value - y.value);

    public static Length operator +(Length x) => x;

    public static Length operator -(Length x) => new Length(-x.value);

    public static Length operator *(double x, Length y) => new Length(x * y.value);

    public static Length operator *(Length x, double y) => new Length(x.value * y);

    public static Length operator /(Length x, double y) => new Length(x.value / y);

    public static double operator /(Length x, Length y) => x.value / y.value;

    public static bool operator ==(Length x, Length y) => x.value.Equals(y.value);

    public static bool operator !=(Length x, Length y) => !x.value.Equals(y.value);

    public static bool operator <(Length x, Length y) => x.value < y.value;

    public static bool operator >(Length x, Length y) => x.value > y.value;

    public static bool operator <=(Length x, Length y) => x.value <= y.value;

    public static bool operator >=(Length x, Length y) => x.value >= y.value;

    public int CompareTo(Length other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((Length)obj);

    public double ConvertTo(Length unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((Length)unit);

    public bool Equals(Length other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is Length other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is Length other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<Length>(reader);
}

/// <summary>Angle, held in radians.</summary>
public partial struct Angle : IQuantity<Angle>, IXmlSerializable
{
    private double value;

    public Angle(double value)
    {
        this.value = value;
    }

    public Angle(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("rad", true)]
    public static Angle Radian { get; } = new Angle(1);

    [Unit("deg")]
    public static Angle Degree { get; } = new Angle(Math.PI / 180);

    public static Angle FromSIUnits(double value) => new Angle(value);

    public static Angle Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<Angle>(input, provider, unitProvider);

    public static Angle Parse(string input, IFormatProvider provider = null) => Quantity.Parse<Angle>(input, provider, null);

    public static Angle Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<Angle>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out Angle result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static Angle operator +(Angle x, Angle y) => new Angle(x.value + y.value);

    public static Angle operator -(Angle x, Angle y) => new Angle(x.value - y.value);

    public static Angle operator +(Angle x) => x;

    public static Angle operator -(Angle x) => new Angle(-x.value);

    public static Angle operator *(double x, Angle y) => new Angle(x * y.value);

    public static Angle operator *(Angle x, double y) => new Angle(x.value * y);

    public static Angle operator /(Angle x, double y) => new Angle(x.value / y);

    public static double operator /(Angle x, Angle y) => x.value / y.value;

    public static bool operator ==(Angle x, Angle y) => x.value.Equals(y.value);

    public static bool operator !=(Angle x, Angle y) => !x.value.Equals(y.value);

    public static bool operator <(Angle x, Angle y) => x.value < y.value;

    public static bool operator >(Angle x, Angle y) => x.value > y.value;

    public static bool operator <=(Angle x, Angle y) => x.value <= y.value;

    public static bool operator >=(Angle x, Angle y) => x.value >= y.value;

    public int CompareTo(Angle other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((Angle)obj);

    public double ConvertTo(Angle unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((Angle)unit);

    public bool Equals(Angle other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is Angle other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is Angle other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<Angle>(reader);
}

/// <summary>Time, held in seconds.</summary>
public partial struct Time : IQuantity<Time>, IXmlSerializable
{
    private double value;

    public Time(double value)
    {
        this.value = value;
    }

    public Time(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("s", true)]
    public static Time Second { get; } = new Time(1);

    [Unit("min")]
    public static Time Minute { get; } = new Time(60);

    [Unit("h")]
    public static Time Hour { get; } = new Time(3600);

    [Unit("d")]
    public static Time Day { get; } = new Time(86400);

    public static Time FromSIUnits(double value) => new Time(value);

    public static Time Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<Time>(input, provider, unitProvider);

    public static Time Parse(string input, IFormatProvider provider = null) => Quantity.Parse<Time>(input, provider, null);

    public static Time Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<Time>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out Time result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static Time operator +(Time x, Time y) => new Time(x.value + y.value);

    public static Time operator -(Time x, Time y) => new Time(x.value - y.value);

    public static Time operator +(Time x) => x;

    public static Time operator -(Time x) => new Time(-x.value);

    public static Time operator *(double x, Time y) => new Time(x * y.value);

    public static Time operator *(Time x, double y) => new Time(x.value * y);

    public static Time operator /(Time x, double y) => new Time(x.value / y);

    public static double operator /(Time x, Time y) => x.value / y.value;

    public static bool operator ==(Time x, Time y) => x.value.Equals(y.value);

    public static bool operator !=(Time x, Time y) => !x.value.Equals(y.value);

    public static bool operator <(Time x, Time y) => x.value < y.value;

    public static bool operator >(Time x, Time y) => x.value > y.value;

    public static bool operator <=(Time x, Time y) => x.value <= y.value;

    public static bool operator >=(Time x, Time y) => x.value >= y.value;

    public int CompareTo(Time other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((Time)obj);

    public double ConvertTo(Time unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((Time)unit);

    public bool Equals(Time other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is Time other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is Time other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<Time>(reader);
}

/// <summary>Force, held in newtons.</summary>
public partial struct Force : IQuantity<Force>, IXmlSerializable
{
    private double value;

    public Force(double value)
    {
        this.value = value;
    }

    public Force(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("N", true)]
    public static Force Newton { get; } = new Force(1);

    [Unit("kN")]
    public static Force Kilonewton { get; } = new Force(1e3);

    [Unit("MN")]
    public static Force Meganewton { get; } = new Force(1e6);

    [Unit("kgf")]
    public static Force KilogramForce { get; } = new Force(9.80665);

    [Unit("lbf")]
    public static Force PoundForce { get; } = new Force(4.4482216152605);

    [Unit("kipf")]
    public static Force KipForce { get; } = new Force(4448.2216152605);

    public static Force FromSIUnits(double value) => new Force(value);

    public static Force Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<Force>(input, provider, unitProvider);

    public static Force Parse(string input, IFormatProvider provider = null) => Quantity.Parse<Force>(input, provider, null);

    public static Force Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<Force>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out Force result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static Force operator +(Force x, Force y) => new Force(x.value + y.value);

    public static Force operator -(Force x, Force y) => new Force(x.value - y.value);

    public static Force operator +(Force x) => x;

    public static Force operator -(Force x) => new Force(-x.value);

    public static Force operator *(double x, Force y) => new Force(x * y.value);

    public static Force operator *(Force x, double y) => new Force(x.value * y);

    public static Force operator /(Force x, double y) => new Force(x.value / y);

    public static double operator /(Force x, Force y) => x.value / y.value;

    public static bool operator ==(Force x, Force y) => x.value.Equals(y.value);

    public static bool operator !=(Force x, Force y) => !x.value.Equals(y.value);

    public static bool operator <(Force x, Force y) => x.value < y.value;

    public static bool operator >(Force x, Force y) => x.value > y.value;

    public static bool operator <=(Force x, Force y) => x.value <= y.value;

    public static bool operator >=(Force x, Force y) => x.value >= y.value;

    public int CompareTo(Force other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((Force)obj);

    public double ConvertTo(Force unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((Force)unit);

    public bool Equals(Force other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is Force other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is Force other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<Force>(reader);
}

/// <summary>Mass, held in kilograms.</summary>
public partial struct Mass : IQuantity<Mass>, IXmlSerializable
{
    private double value;

    public Mass(double value)
    {
        this.value = value;
    }

    public Mass(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("kg", true)]
    public static Mass Kilogram { get; } = new Mass(1);

    [Unit("g")]
    public static Mass Gram { get; } = new Mass(1e-3);

    [Unit("tonne")]
    public static Mass Tonne { get; } = new Mass(1e3);

    [Unit("lb")]
    public static Mass Pound { get; } = new Mass(0.45359237);

    [Unit("kips")]
    public static Mass Kips { get; } = new Mass(453.59237);

    [Unit("slug")]
    public static Mass Slug { get; } = new Mass(14.593902937206);

    public static Mass FromSIUnits(double value) => new Mass(value);

    public static Mass Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<Mass>(input, provider, unitProvider);

    public static Mass Parse(string input, IFormatProvider provider = null) => Quantity.Parse<Mass>(input, provider, null);

    public static Mass Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<Mass>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out Mass result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static Mass operator +(Mass x, Mass y) => new Mass(x.value + y.value);

    public static Mass operator -(Mass x, Mass y) => new Mass(x.value - y.value);

    public static Mass operator +(Mass x) => x;

    public static Mass operator -(Mass x) => new Mass(-x.value);

    public static Mass operator *(double x, Mass y) => new Mass(x * y.value);

    public static Mass operator *(Mass x, double y) => new Mass(x.value * y);

    public static Mass operator /(Mass x, double y) => new Mass(x.value / y);

    public static double operator /(Mass x, Mass y) => x.value / y.value;

    public static bool operator ==(Mass x, Mass y) => x.value.Equals(y.value);

    public static bool operator !=(Mass x, Mass y) => !x.value.Equals(y.value);

    public static bool operator <(Mass x, Mass y) => x.value < y.value;

    public static bool operator >(Mass x, Mass y) => x.value > y.value;

    public static bool operator <=(Mass x, Mass y) => x.value <= y.value;

    public static bool operator >=(Mass x, Mass y) => x.value >= y.value;

    public int CompareTo(Mass other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((Mass)obj);

    public double ConvertTo(Mass unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((Mass)unit);

    public bool Equals(Mass other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is Mass other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is Mass other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<Mass>(reader);
}

/// <summary>Velocity, held in metres per second.</summary>
public partial struct Velocity : IQuantity<Velocity>, IXmlSerializable
{
    private double value;

    public Velocity(double value)
    {
        this.value = value;
    }

    public Velocity(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("m/s", true)]
    public static Velocity MetrePerSecond { get; } = new Velocity(1);

    [Unit("km/h")]
    public static Velocity KilometrePerHour { get; } = new Velocity(1 / 3.6);

    [Unit("knot")]
    public static Velocity Knot { get; } = new Velocity(1852.0 / 3600);

    public static Velocity FromSIUnits(double value) => new Velocity(value);

    public static Velocity Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<Velocity>(input, provider, unitProvider);

    public static Velocity Parse(string input, IFormatProvider provider = null) => Quantity.Parse<Velocity>(input, provider, null);

    public static Velocity Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<Velocity>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out Velocity result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static Velocity operator +(Velocity x, Velocity y) => new Velocity(x.value + y.value);

    public static Velocity operator -(Velocity x, Velocity y) => new Velocity(x.value - y.value);

    public static Velocity operator +(Velocity x) => x;

    public static Velocity operator -(Velocity x) => new Velocity(-x.value);

    public static Velocity operator *(double x, Velocity y) => new Velocity(x * y.value);

    public static Velocity operator *(Velocity x, double y) => new Velocity(x.value * y);

    public static Velocity operator /(Velocity x, double y) => new Velocity(x.value / y);

    public static double operator /(Velocity x, Velocity y) => x.value / y.value;

    public static bool operator ==(Velocity x, Velocity y) => x.value.Equals(y.value);

    public static bool operator !=(Velocity x, Velocity y) => !x.value.Equals(y.value);

    public static bool operator <(Velocity x, Velocity y) => x.value < y.value;

    public static bool operator >(Velocity x, Velocity y) => x.value > y.value;

    public static bool operator <=(Velocity x, Velocity y) => x.value <= y.value;

    public static bool operator >=(Velocity x, Velocity y) => x.value >= y.value;

    public int CompareTo(Velocity other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((Velocity)obj);

    public double ConvertTo(Velocity unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((Velocity)unit);

    public bool Equals(Velocity other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is Velocity other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is Velocity other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<Velocity>(reader);
}

/// <summary>Acceleration, held in metres per second squared.</summary>
public partial struct Acceleration : IQuantity<Acceleration>, IXmlSerializable
{
    private double value;

    public Acceleration(double value)
    {
        this.value = value;
    }

    public Acceleration(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("m/s^2", true)]
    public static Acceleration MetrePerSecondSquared { get; } = new Acceleration(1);

    public static Acceleration FromSIUnits(double value) => new Acceleration(value);

    public static Acceleration Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<Acceleration>(input, provider, unitProvider);

    public static Acceleration Parse(string input, IFormatProvider provider = null) => Quantity.Parse<Acceleration>(input, provider, null);

    public static Acceleration Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<Acceleration>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out Acceleration result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static Acceleration operator +(Acceleration x, Acceleration y) => new Acceleration(x.value + y.value);

    public static Acceleration operator -(Acceleration x, Acceleration y) => new Acceleration(x.value - y.value);

    public static Acceleration operator +(Acceleration x) => x;

    public static Acceleration operator -(Acceleration x) => new Acceleration(-x.value);

    public static Acceleration operator *(double x, Acceleration y) => new Acceleration(x * y.value);

    public static Acceleration operator *(Acceleration x, double y) => new Acceleration(x.value * y);

    public static Acceleration operator /(Acceleration x, double y) => new Acceleration(x.value / y);

    public static double operator /(Acceleration x, Acceleration y) => x.value / y.value;

    public static bool operator ==(Acceleration x, Acceleration y) => x.value.Equals(y.value);

    public static bool operator !=(Acceleration x, Acceleration y) => !x.value.Equals(y.value);

    public static bool operator <(Acceleration x, Acceleration y) => x.value < y.value;

    public static bool operator >(Acceleration x, Acceleration y) => x.value > y.value;

    public static bool operator <=(Acceleration x, Acceleration y) => x.value <= y.value;

    public static bool operator >=(Acceleration x, Acceleration y) => x.value >= y.value;

    public int CompareTo(Acceleration other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((Acceleration)obj);

    public double ConvertTo(Acceleration unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((Acceleration)unit);

    public bool Equals(Acceleration other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is Acceleration other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is Acceleration other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<Acceleration>(reader);
}

/// <summary>Area, held in square metres.</summary>
public partial struct Area : IQuantity<Area>, IXmlSerializable
{
    private double value;

    public Area(double value)
    {
        this.value = value;
    }

    public Area(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("m^2", true)]
    public static Area SquareMetre { get; } = new Area(1);

    [Unit("ft^2")]
    public static Area SquareFoot { get; } = new Area(0.09290304);

    public static Area FromSIUnits(double value) => new Area(value);

    public static Area Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<Area>(input, provider, unitProvider);

    public static Area Parse(string input, IFormatProvider provider = null) => Quantity.Parse<Area>(input, provider, null);

    public static Area Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<Area>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out Area result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static Area operator +(Area x, Area y) => new Area(x.value + y.value);

    public static Area operator -(Area x, Area y) => new Area(x.value - y.value);

    public static Area operator +(Area x) => x;

    public static Area operator -(Area x) => new Area(-x.value);

    public static Area operator *(double x, Area y) => new Area(x * y.value);

    public static Area operator *(Area x, double y) => new Area(x.value * y);

    public static Area operator /(Area x, double y) => new Area(x.value / y);

    public static double operator /(Area x, Area y) => x.value / y.value;

    public static bool operator ==(Area x, Area y) => x.value.Equals(y.value);

    public static bool operator !=(Area x, Area y) => !x.value.Equals(y.value);

    public static bool operator <(Area x, Area y) => x.value < y.value;

    public static bool operator >(Area x, Area y) => x.value > y.value;

    public static bool operator <=(Area x, Area y) => x.value <= y.value;

    public static bool operator >=(Area x, Area y) => x.value >= y.value;

    public int CompareTo(Area other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((Area)obj);

    public double ConvertTo(Area unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((Area)unit);

    public bool Equals(Area other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is Area other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is Area other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<Area>(reader);
}

/// <summary>Volume, held in cubic metres.</summary>
public partial struct Volume : IQuantity<Volume>, IXmlSerializable
{
    private double value;

    public Volume(double value)
    {
        this.value = value;
    }

    public Volume(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("m^3", true)]
    public static Volume CubicMetre { get; } = new Volume(1);

    [Unit("L")]
    public static Volume Litre { get; } = new Volume(1e-3);

    public static Volume FromSIUnits(double value) => new Volume(value);

    public static Volume Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<Volume>(input, provider, unitProvider);

    public static Volume Parse(string input, IFormatProvider provider = null) => Quantity.Parse<Volume>(input, provider, null);

    public static Volume Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<Volume>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out Volume result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static Volume operator +(Volume x, Volume y) => new Volume(x.value + y.value);

    public static Volume operator -(Volume x, Volume y) => new Volume(x.value - y.value);

    public static Volume operator +(Volume x) => x;

    public static Volume operator -(Volume x) => new Volume(-x.value);

    public static Volume operator *(double x, Volume y) => new Volume(x * y.value);

    public static Volume operator *(Volume x, double y) => new Volume(x.value * y);

    public static Volume operator /(Volume x, double y) => new Volume(x.value / y);

    public static double operator /(Volume x, Volume y) => x.value / y.value;

    public static bool operator ==(Volume x, Volume y) => x.value.Equals(y.value);

    public static bool operator !=(Volume x, Volume y) => !x.value.Equals(y.value);

    public static bool operator <(Volume x, Volume y) => x.value < y.value;

    public static bool operator >(Volume x, Volume y) => x.value > y.value;

    public static bool operator <=(Volume x, Volume y) => x.value <= y.value;

    public static bool operator >=(Volume x, Volume y) => x.value >= y.value;

    public int CompareTo(Volume other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((Volume)obj);

    public double ConvertTo(Volume unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((Volume)unit);

    public bool Equals(Volume other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is Volume other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is Volume other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<Volume>(reader);
}

/// <summary>Density, held in kilograms per cubic metre.</summary>
public partial struct Density : IQuantity<Density>, IXmlSerializable
{
    private double value;

    public Density(double value)
    {
        this.value = value;
    }

    public Density(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("kg/m^3", true)]
    public static Density KilogramPerCubicMetre { get; } = new Density(1);

    [Unit("g/mL")]
    public static Density GramPerMillilitre { get; } = new Density(1e3);

    [Unit("lb/ft^3")]
    public static Density PoundPerCubicFoot { get; } = new Density(16.0184633739601);

    [Unit("lb/in^3")]
    public static Density PoundPerCubicInch { get; } = new Density(27679.9047102031);

    public static Density FromSIUnits(double value) => new Density(value);

    public static Density Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<Density>(input, provider, unitProvider);

    public static Density Parse(string input, IFormatProvider provider = null) => Quantity.Parse<Density>(input, provider, null);

    public static Density Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<Density>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out Density result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static Density operator +(Density x, Density y) => new Density(x.value + y.value);

    public static Density operator -(Density x, Density y) => new Density(x.value - y.value);

    public static Density operator +(Density x) => x;

    public static Density operator -(Density x) => new Density(-x.value);

    public static Density operator *(double x, Density y) => new Density(x * y.value);

    public static Density operator *(Density x, double y) => new Density(x.value * y);

    public static Density operator /(Density x, double y) => new Density(x.value / y);

    public static double operator /(Density x, Density y) => x.value / y.value;

    public static bool operator ==(Density x, Density y) => x.value.Equals(y.value);

    public static bool operator !=(Density x, Density y) => !x.value.Equals(y.value);

    public static bool operator <(Density x, Density y) => x.value < y.value;

    public static bool operator >(Density x, Density y) => x.value > y.value;

    public static bool operator <=(Density x, Density y) => x.value <= y.value;

    public static bool operator >=(Density x, Density y) => x.value >= y.value;

    public int CompareTo(Density other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((Density)obj);

    public double ConvertTo(Density unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((Density)unit);

    public bool Equals(Density other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is Density other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is Density other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<Density>(reader);
}

/// <summary>KinematicViscosity, held in square metres per second.</summary>
public partial struct KinematicViscosity : IQuantity<KinematicViscosity>, IXmlSerializable
{
    private double value;

    public KinematicViscosity(double value)
    {
        this.value = value;
    }

    public KinematicViscosity(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("m^2/s", true)]
    public static KinematicViscosity SquareMetrePerSecond { get; } = new KinematicViscosity(1);

    [Unit("mm^2/s")]
    public static KinematicViscosity SquareMillimetrePerSecond { get; } = new KinematicViscosity(1e-6);

    public static KinematicViscosity FromSIUnits(double value) => new KinematicViscosity(value);

    public static KinematicViscosity Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<KinematicViscosity>(input, provider, unitProvider);

    public static KinematicViscosity Parse(string input, IFormatProvider provider = null) => Quantity.Parse<KinematicViscosity>(input, provider, null);

    public static KinematicViscosity Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<KinematicViscosity>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out KinematicViscosity result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static KinematicViscosity operator +(KinematicViscosity x, KinematicViscosity y) => new KinematicViscosity(x.value + y.value);

    public static KinematicViscosity operator -(KinematicViscosity x, KinematicViscosity y) => new KinematicViscosity(x.value - y.value);

    public static KinematicViscosity operator +(KinematicViscosity x) => x;

    public static KinematicViscosity operator -(KinematicViscosity x) => new KinematicViscosity(-x.value);

    public static KinematicViscosity operator *(double x, KinematicViscosity y) => new KinematicViscosity(x * y.value);

    public static KinematicViscosity operator *(KinematicViscosity x, double y) => new KinematicViscosity(x.value * y);

    public static KinematicViscosity operator /(KinematicViscosity x, double y) => new KinematicViscosity(x.value / y);

    public static double operator /(KinematicViscosity x, KinematicViscosity y) => x.value / y.value;

    public static bool operator ==(KinematicViscosity x, KinematicViscosity y) => x.value.Equals(y.value);

    public static bool operator !=(KinematicViscosity x, KinematicViscosity y) => !x.value.Equals(y.value);

    public static bool operator <(KinematicViscosity x, KinematicViscosity y) => x.value < y.value;

    public static bool operator >(KinematicViscosity x, KinematicViscosity y) => x.value > y.value;

    public static bool operator <=(KinematicViscosity x, KinematicViscosity y) => x.value <= y.value;

    public static bool operator >=(KinematicViscosity x, KinematicViscosity y) => x.value >= y.value;

    public int CompareTo(KinematicViscosity other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((KinematicViscosity)obj);

    public double ConvertTo(KinematicViscosity unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((KinematicViscosity)unit);

    public bool Equals(KinematicViscosity other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is KinematicViscosity other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is KinematicViscosity other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<KinematicViscosity>(reader);
}

/// <summary>Fraction, held in parts of one.</summary>
public partial struct Fraction : IQuantity<Fraction>, IXmlSerializable
{
    private double value;

    public Fraction(double value)
    {
        this.value = value;
    }

    public Fraction(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("", true)]
    public static Fraction Frac { get; } = new Fraction(1);

    [Unit("%")]
    public static Fraction Percent { get; } = new Fraction(1e-2);

    [Unit("‰")]
    public static Fraction Permil { get; } = new Fraction(1e-3);

    [Unit("ppm")]
    public static Fraction PartPerMillion { get; } = new Fraction(1e-6);

    public static Fraction FromSIUnits(double value) => new Fraction(value);

    public static Fraction Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<Fraction>(input, provider, unitProvider);

    public static Fraction Parse(string input, IFormatProvider provider = null) => Quantity.Parse<Fraction>(input, provider, null);

    public static Fraction Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<Fraction>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out Fraction result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static Fraction operator +(Fraction x, Fraction y) => new Fraction(x.value + y.value);

    public static Fraction operator -(Fraction x, Fraction y) => new Fraction(x.value - y.value);

    public static Fraction operator +(Fraction x) => x;

    public static Fraction operator -(Fraction x) => new Fraction(-x.value);

    public static Fraction operator *(double x, Fraction y) => new Fraction(x * y.value);

    public static Fraction operator *(Fraction x, double y) => new Fraction(x.value * y);

    public static Fraction operator /(Fraction x, double y) => new Fraction(x.value / y);

    public static double operator /(Fraction x, Fraction y) => x.value / y.value;

    public static bool operator ==(Fraction x, Fraction y) => x.value.Equals(y.value);

    public static bool operator !=(Fraction x, Fraction y) => !x.value.Equals(y.value);

    public static bool operator <(Fraction x, Fraction y) => x.value < y.value;

    public static bool operator >(Fraction x, Fraction y) => x.value > y.value;

    public static bool operator <=(Fraction x, Fraction y) => x.value <= y.value;

    public static bool operator >=(Fraction x, Fraction y) => x.value >= y.value;

    public int CompareTo(Fraction other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((Fraction)obj);

    public double ConvertTo(Fraction unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((Fraction)unit);

    public bool Equals(Fraction other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is Fraction other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is Fraction other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<Fraction>(reader);
}

/// <summary>Torque, held in newton metres.</summary>
public partial struct Torque : IQuantity<Torque>, IXmlSerializable
{
    private double value;

    public Torque(double value)
    {
        this.value = value;
    }

    public Torque(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("N*m", true)]
    public static Torque NewtonMetre { get; } = new Torque(1);

    public static Torque FromSIUnits(double value) => new Torque(value);

    public static Torque Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<Torque>(input, provider, unitProvider);

    public static Torque Parse(string input, IFormatProvider provider = null) => Quantity.Parse<Torque>(input, provider, null);

    public static Torque Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<Torque>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out Torque result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static Torque operator +(Torque x, Torque y) => new Torque(x.value + y.value);

    public static Torque operator -(Torque x, Torque y) => new Torque(x.value - y.value);

    public static Torque operator +(Torque x) => x;

    public static Torque operator -(Torque x) => new Torque(-x.value);

    public static Torque operator *(double x, Torque y) => new Torque(x * y.value);

    public static Torque operator *(Torque x, double y) => new Torque(x.value * y);

    public static Torque operator /(Torque x, double y) => new Torque(x.value / y);

    public static double operator /(Torque x, Torque y) => x.value / y.value;

    public static bool operator ==(Torque x, Torque y) => x.value.Equals(y.value);

    public static bool operator !=(Torque x, Torque y) => !x.value.Equals(y.value);

    public static bool operator <(Torque x, Torque y) => x.value < y.value;

    public static bool operator >(Torque x, Torque y) => x.value > y.value;

    public static bool operator <=(Torque x, Torque y) => x.value <= y.value;

    public static bool operator >=(Torque x, Torque y) => x.value >= y.value;

    public int CompareTo(Torque other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((Torque)obj);

    public double ConvertTo(Torque unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((Torque)unit);

    public bool Equals(Torque other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is Torque other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is Torque other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<Torque>(reader);
}

/// <summary>Stiffness, held in newtons per metre.</summary>
public partial struct Stiffness : IQuantity<Stiffness>, IXmlSerializable
{
    private double value;

    public Stiffness(double value)
    {
        this.value = value;
    }

    public Stiffness(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("N/m", true)]
    public static Stiffness NewtonPerMetre { get; } = new Stiffness(1);

    public static Stiffness FromSIUnits(double value) => new Stiffness(value);

    public static Stiffness Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<Stiffness>(input, provider, unitProvider);

    public static Stiffness Parse(string input, IFormatProvider provider = null) => Quantity.Parse<Stiffness>(input, provider, null);

    public static Stiffness Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<Stiffness>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out Stiffness result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static Stiffness operator +(Stiffness x, Stiffness y) => new Stiffness(x.value + y.value);

    public static Stiffness operator -(Stiffness x, Stiffness y) => new Stiffness(x.value - y.value);

    public static Stiffness operator +(Stiffness x) => x;

    public static Stiffness operator -(Stiffness x) => new Stiffness(-x.value);

    public static Stiffness operator *(double x, Stiffness y) => new Stiffness(x * y.value);

    public static Stiffness operator *(Stiffness x, double y) => new Stiffness(x.value * y);

    public static Stiffness operator /(Stiffness x, double y) => new Stiffness(x.value / y);

    public static double operator /(Stiffness x, Stiffness y) => x.value / y.value;

    public static bool operator ==(Stiffness x, Stiffness y) => x.value.Equals(y.value);

    public static bool operator !=(Stiffness x, Stiffness y) => !x.value.Equals(y.value);

    public static bool operator <(Stiffness x, Stiffness y) => x.value < y.value;

    public static bool operator >(Stiffness x, Stiffness y) => x.value > y.value;

    public static bool operator <=(Stiffness x, Stiffness y) => x.value <= y.value;

    public static bool operator >=(Stiffness x, Stiffness y) => x.value >= y.value;

    public int CompareTo(Stiffness other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((Stiffness)obj);

    public double ConvertTo(Stiffness unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((Stiffness)unit);

    public bool Equals(Stiffness other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is Stiffness other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is Stiffness other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<Stiffness>(reader);
}

/// <summary>Pressure, held in pascals.</summary>
public partial struct Pressure : IQuantity<Pressure>, IXmlSerializable
{
    private double value;

    public Pressure(double value)
    {
        this.value = value;
    }

    public Pressure(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("Pa", true)]
    public static Pressure Pascal { get; } = new Pressure(1);

    [Unit("kPa")]
    public static Pressure Kilopascal { get; } = new Pressure(1e3);

    [Unit("MPa")]
    public static Pressure Megapascal { get; } = new Pressure(1e6);

    public static Pressure FromSIUnits(double value) => new Pressure(value);

    public static Pressure Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<Pressure>(input, provider, unitProvider);

    public static Pressure Parse(string input, IFormatProvider provider = null) => Quantity.Parse<Pressure>(input, provider, null);

    public static Pressure Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<Pressure>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out Pressure result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static Pressure operator +(Pressure x, Pressure y) => new Pressure(x.value + y.value);

    public static Pressure operator -(Pressure x, Pressure y) => new Pressure(x.value - y.value);

    public static Pressure operator +(Pressure x) => x;

    public static Pressure operator -(Pressure x) => new Pressure(-x.value);

    public static Pressure operator *(double x, Pressure y) => new Pressure(x * y.value);

    public static Pressure operator *(Pressure x, double y) => new Pressure(x.value * y);

    public static Pressure operator /(Pressure x, double y) => new Pressure(x.value / y);

    public static double operator /(Pressure x, Pressure y) => x.value / y.value;

    public static bool operator ==(Pressure x, Pressure y) => x.value.Equals(y.value);

    public static bool operator !=(Pressure x, Pressure y) => !x.value.Equals(y.value);

    public static bool operator <(Pressure x, Pressure y) => x.value < y.value;

    public static bool operator >(Pressure x, Pressure y) => x.value > y.value;

    public static bool operator <=(Pressure x, Pressure y) => x.value <= y.value;

    public static bool operator >=(Pressure x, Pressure y) => x.value >= y.value;

    public int CompareTo(Pressure other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((Pressure)obj);

    public double ConvertTo(Pressure unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((Pressure)unit);

    public bool Equals(Pressure other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is Pressure other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is Pressure other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<Pressure>(reader);
}

/// <summary>Frequency, held in hertz.</summary>
public partial struct Frequency : IQuantity<Frequency>, IXmlSerializable
{
    private double value;

    public Frequency(double value)
    {
        this.value = value;
    }

    public Frequency(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("Hz", true)]
    public static Frequency Hertz { get; } = new Frequency(1);

    public static Frequency FromSIUnits(double value) => new Frequency(value);

    public static Frequency Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<Frequency>(input, provider, unitProvider);

    public static Frequency Parse(string input, IFormatProvider provider = null) => Quantity.Parse<Frequency>(input, provider, null);

    public static Frequency Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<Frequency>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out Frequency result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static Frequency operator +(Frequency x, Frequency y) => new Frequency(x.value + y.value);

    public static Frequency operator -(Frequency x, Frequency y) => new Frequency(x.value - y.value);

    public static Frequency operator +(Frequency x) => x;

    public static Frequency operator -(Frequency x) => new Frequency(-x.value);

    public static Frequency operator *(double x, Frequency y) => new Frequency(x * y.value);

    public static Frequency operator *(Frequency x, double y) => new Frequency(x.value * y);

    public static Frequency operator /(Frequency x, double y) => new Frequency(x.value / y);

    public static double operator /(Frequency x, Frequency y) => x.value / y.value;

    public static bool operator ==(Frequency x, Frequency y) => x.value.Equals(y.value);

    public static bool operator !=(Frequency x, Frequency y) => !x.value.Equals(y.value);

    public static bool operator <(Frequency x, Frequency y) => x.value < y.value;

    public static bool operator >(Frequency x, Frequency y) => x.value > y.value;

    public static bool operator <=(Frequency x, Frequency y) => x.value <= y.value;

    public static bool operator >=(Frequency x, Frequency y) => x.value >= y.value;

    public int CompareTo(Frequency other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((Frequency)obj);

    public double ConvertTo(Frequency unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((Frequency)unit);

    public bool Equals(Frequency other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is Frequency other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is Frequency other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<Frequency>(reader);
}

/// <summary>AngularFrequency, held in radians per second.</summary>
public partial struct AngularFrequency : IQuantity<AngularFrequency>, IXmlSerializable
{
    private double value;

    public AngularFrequency(double value)
    {
        this.value = value;
    }

    public AngularFrequency(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("rad/s", true)]
    public static AngularFrequency RadianPerSecond { get; } = new AngularFrequency(1);

    [Unit("deg/s")]
    public static AngularFrequency DegreesPerSecond { get; } = new AngularFrequency(Math.PI / 180);

    public static AngularFrequency FromSIUnits(double value) => new AngularFrequency(value);

    public static AngularFrequency Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<AngularFrequency>(input, provider, unitProvider);

    public static AngularFrequency Parse(string input, IFormatProvider provider = null) => Quantity.Parse<AngularFrequency>(input, provider, null);

    public static AngularFrequency Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<AngularFrequency>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out AngularFrequency result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static AngularFrequency operator +(AngularFrequency x, AngularFrequency y) => new AngularFrequency(x.value + y.value);

    public static AngularFrequency operator -(AngularFrequency x, AngularFrequency y) => new AngularFrequency(x.value - y.value);

    public static AngularFrequency operator +(AngularFrequency x) => x;

    public static AngularFrequency operator -(AngularFrequency x) => new AngularFrequency(-x.value);

    public static AngularFrequency operator *(double x, AngularFrequency y) => new AngularFrequency(x * y.value);

    public static AngularFrequency operator *(AngularFrequency x, double y) => new AngularFrequency(x.value * y);

    public static AngularFrequency operator /(AngularFrequency x, double y) => new AngularFrequency(x.value / y);

    public static double operator /(AngularFrequency x, AngularFrequency y) => x.value / y.value;

    public static bool operator ==(AngularFrequency x, AngularFrequency y) => x.value.Equals(y.value);

    public static bool operator !=(AngularFrequency x, AngularFrequency y) => !x.value.Equals(y.value);

    public static bool operator <(AngularFrequency x, AngularFrequency y) => x.value < y.value;

    public static bool operator >(AngularFrequency x, AngularFrequency y) => x.value > y.value;

    public static bool operator <=(AngularFrequency x, AngularFrequency y) => x.value <= y.value;

    public static bool operator >=(AngularFrequency x, AngularFrequency y) => x.value >= y.value;

    public int CompareTo(AngularFrequency other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((AngularFrequency)obj);

    public double ConvertTo(AngularFrequency unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((AngularFrequency)unit);

    public bool Equals(AngularFrequency other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is AngularFrequency other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is AngularFrequency other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<AngularFrequency>(reader);
}

/// <summary>MassMomentOfInertia, held in kilogram square metres.</summary>
public partial struct MassMomentOfInertia : IQuantity<MassMomentOfInertia>, IXmlSerializable
{
    private double value;

    public MassMomentOfInertia(double value)
    {
        this.value = value;
    }

    public MassMomentOfInertia(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("kg*m^2", true)]
    public static MassMomentOfInertia KilogramMetreSquared { get; } = new MassMomentOfInertia(1);

    [Unit("lb*ft^2")]
    public static MassMomentOfInertia PoundFootSquared { get; } = new MassMomentOfInertia(0.0421401100938048);

    [Unit("lb*in^2")]
    public static MassMomentOfInertia PoundInchSquared { get; } = new MassMomentOfInertia(2.9263965343e-4);

    public static MassMomentOfInertia FromSIUnits(double value) => new MassMomentOfInertia(value);

    public static MassMomentOfInertia Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<MassMomentOfInertia>(input, provider, unitProvider);

    public static MassMomentOfInertia Parse(string input, IFormatProvider provider = null) => Quantity.Parse<MassMomentOfInertia>(input, provider, null);

    public static MassMomentOfInertia Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<MassMomentOfInertia>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out MassMomentOfInertia result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static MassMomentOfInertia operator +(MassMomentOfInertia x, MassMomentOfInertia y) => new MassMomentOfInertia(x.value + y.value);

    public static MassMomentOfInertia operator -(MassMomentOfInertia x, MassMomentOfInertia y) => new MassMomentOfInertia(x.value - y.value);

    public static MassMomentOfInertia operator +(MassMomentOfInertia x) => x;

    public static MassMomentOfInertia operator -(MassMomentOfInertia x) => new MassMomentOfInertia(-x.value);

    public static MassMomentOfInertia operator *(double x, MassMomentOfInertia y) => new MassMomentOfInertia(x * y.value);

    public static MassMomentOfInertia operator *(MassMomentOfInertia x, double y) => new MassMomentOfInertia(x.value * y);

    public static MassMomentOfInertia operator /(MassMomentOfInertia x, double y) => new MassMomentOfInertia(x.value / y);

    public static double operator /(MassMomentOfInertia x, MassMomentOfInertia y) => x.value / y.value;

    public static bool operator ==(MassMomentOfInertia x, MassMomentOfInertia y) => x.value.Equals(y.value);

    public static bool operator !=(MassMomentOfInertia x, MassMomentOfInertia y) => !x.value.Equals(y.value);

    public static bool operator <(MassMomentOfInertia x, MassMomentOfInertia y) => x.value < y.value;

    public static bool operator >(MassMomentOfInertia x, MassMomentOfInertia y) => x.value > y.value;

    public static bool operator <=(MassMomentOfInertia x, MassMomentOfInertia y) => x.value <= y.value;

    public static bool operator >=(MassMomentOfInertia x, MassMomentOfInertia y) => x.value >= y.value;

    public int CompareTo(MassMomentOfInertia other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((MassMomentOfInertia)obj);

    public double ConvertTo(MassMomentOfInertia unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((MassMomentOfInertia)unit);

    public bool Equals(MassMomentOfInertia other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is MassMomentOfInertia other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is MassMomentOfInertia other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<MassMomentOfInertia>(reader);
}

/// <summary>LinearMomentum, held in kilogram metres per second.</summary>
public partial struct LinearMomentum : IQuantity<LinearMomentum>, IXmlSerializable
{
    private double value;

    public LinearMomentum(double value)
    {
        this.value = value;
    }

    public LinearMomentum(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("kg*m/s", true)]
    public static LinearMomentum KilogramMeterPerSecond { get; } = new LinearMomentum(1);

    public static LinearMomentum FromSIUnits(double value) => new LinearMomentum(value);

    public static LinearMomentum Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<LinearMomentum>(input, provider, unitProvider);

    public static LinearMomentum Parse(string input, IFormatProvider provider = null) => Quantity.Parse<LinearMomentum>(input, provider, null);

    public static LinearMomentum Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<LinearMomentum>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out LinearMomentum result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static LinearMomentum operator +(LinearMomentum x, LinearMomentum y) => new LinearMomentum(x.value + y.value);

    public static LinearMomentum operator -(LinearMomentum x, LinearMomentum y) => new LinearMomentum(x.value - y.value);

    public static LinearMomentum operator +(LinearMomentum x) => x;

    public static LinearMomentum operator -(LinearMomentum x) => new LinearMomentum(-x.value);

    public static LinearMomentum operator *(double x, LinearMomentum y) => new LinearMomentum(x * y.value);

    public static LinearMomentum operator *(LinearMomentum x, double y) => new LinearMomentum(x.value * y);

    public static LinearMomentum operator /(LinearMomentum x, double y) => new LinearMomentum(x.value / y);

    public static double operator /(LinearMomentum x, LinearMomentum y) => x.value / y.value;

    public static bool operator ==(LinearMomentum x, LinearMomentum y) => x.value.Equals(y.value);

    public static bool operator !=(LinearMomentum x, LinearMomentum y) => !x.value.Equals(y.value);

    public static bool operator <(LinearMomentum x, LinearMomentum y) => x.value < y.value;

    public static bool operator >(LinearMomentum x, LinearMomentum y) => x.value > y.value;

    public static bool operator <=(LinearMomentum x, LinearMomentum y) => x.value <= y.value;

    public static bool operator >=(LinearMomentum x, LinearMomentum y) => x.value >= y.value;

    public int CompareTo(LinearMomentum other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((LinearMomentum)obj);

    public double ConvertTo(LinearMomentum unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((LinearMomentum)unit);

    public bool Equals(LinearMomentum other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is LinearMomentum other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is LinearMomentum other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<LinearMomentum>(reader);
}

/// <summary>Curvature, held in per metre.</summary>
public partial struct Curvature : IQuantity<Curvature>, IXmlSerializable
{
    private double value;

    public Curvature(double value)
    {
        this.value = value;
    }

    public Curvature(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("1/m", true)]
    public static Curvature PerMetre { get; } = new Curvature(1);

    public static Curvature FromSIUnits(double value) => new Curvature(value);

    public static Curvature Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<Curvature>(input, provider, unitProvider);

    public static Curvature Parse(string input, IFormatProvider provider = null) => Quantity.Parse<Curvature>(input, provider, null);

    public static Curvature Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<Curvature>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out Curvature result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static Curvature operator +(Curvature x, Curvature y) => new Curvature(x.value + y.value);

    public static Curvature operator -(Curvature x, Curvature y) => new Curvature(x.value - y.value);

    public static Curvature operator +(Curvature x) => x;

    public static Curvature operator -(Curvature x) => new Curvature(-x.value);

    public static Curvature operator *(double x, Curvature y) => new Curvature(x * y.value);

    public static Curvature operator *(Curvature x, double y) => new Curvature(x.value * y);

    public static Curvature operator /(Curvature x, double y) => new Curvature(x.value / y);

    public static double operator /(Curvature x, Curvature y) => x.value / y.value;

    public static bool operator ==(Curvature x, Curvature y) => x.value.Equals(y.value);

    public static bool operator !=(Curvature x, Curvature y) => !x.value.Equals(y.value);

    public static bool operator <(Curvature x, Curvature y) => x.value < y.value;

    public static bool operator >(Curvature x, Curvature y) => x.value > y.value;

    public static bool operator <=(Curvature x, Curvature y) => x.value <= y.value;

    public static bool operator >=(Curvature x, Curvature y) => x.value >= y.value;

    public int CompareTo(Curvature other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((Curvature)obj);

    public double ConvertTo(Curvature unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((Curvature)unit);

    public bool Equals(Curvature other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is Curvature other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is Curvature other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<Curvature>(reader);
}

/// <summary>Energy, held in joules.</summary>
public partial struct Energy : IQuantity<Energy>, IXmlSerializable
{
    private double value;

    public Energy(double value)
    {
        this.value = value;
    }

    public Energy(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("J", true)]
    public static Energy Joule { get; } = new Energy(1);

    [Unit("kJ")]
    public static Energy Kilojoule { get; } = new Energy(1e3);

    public static Energy FromSIUnits(double value) => new Energy(value);

    public static Energy Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<Energy>(input, provider, unitProvider);

    public static Energy Parse(string input, IFormatProvider provider = null) => Quantity.Parse<Energy>(input, provider, null);

    public static Energy Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<Energy>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out Energy result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static Energy operator +(Energy x, Energy y) => new Energy(x.value + y.value);

    public static Energy operator -(Energy x, Energy y) => new Energy(x.value - y.value);

    public static Energy operator +(Energy x) => x;

    public static Energy operator -(Energy x) => new Energy(-x.value);

    public static Energy operator *(double x, Energy y) => new Energy(x * y.value);

    public static Energy operator *(Energy x, double y) => new Energy(x.value * y);

    public static Energy operator /(Energy x, double y) => new Energy(x.value / y);

    public static double operator /(Energy x, Energy y) => x.value / y.value;

    public static bool operator ==(Energy x, Energy y) => x.value.Equals(y.value);

    public static bool operator !=(Energy x, Energy y) => !x.value.Equals(y.value);

    public static bool operator <(Energy x, Energy y) => x.value < y.value;

    public static bool operator >(Energy x, Energy y) => x.value > y.value;

    public static bool operator <=(Energy x, Energy y) => x.value <= y.value;

    public static bool operator >=(Energy x, Energy y) => x.value >= y.value;

    public int CompareTo(Energy other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((Energy)obj);

    public double ConvertTo(Energy unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((Energy)unit);

    public bool Equals(Energy other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is Energy other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is Energy other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<Energy>(reader);
}

/// <summary>FirstMomentOfArea, held in cubic metres.</summary>
public partial struct FirstMomentOfArea : IQuantity<FirstMomentOfArea>, IXmlSerializable
{
    private double value;

    public FirstMomentOfArea(double value)
    {
        this.value = value;
    }

    public FirstMomentOfArea(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("m^3", true)]
    public static FirstMomentOfArea CubicMetre { get; } = new FirstMomentOfArea(1);

    public static FirstMomentOfArea FromSIUnits(double value) => new FirstMomentOfArea(value);

    public static FirstMomentOfArea Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<FirstMomentOfArea>(input, provider, unitProvider);

    public static FirstMomentOfArea Parse(string input, IFormatProvider provider = null) => Quantity.Parse<FirstMomentOfArea>(input, provider, null);

    public static FirstMomentOfArea Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<FirstMomentOfArea>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out FirstMomentOfArea result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static FirstMomentOfArea operator +(FirstMomentOfArea x, FirstMomentOfArea y) => new FirstMomentOfArea(x.value + y.value);

    public static FirstMomentOfArea operator -(FirstMomentOfArea x, FirstMomentOfArea y) => new FirstMomentOfArea(x.value - y.value);

    public static FirstMomentOfArea operator +(FirstMomentOfArea x) => x;

    public static FirstMomentOfArea operator -(FirstMomentOfArea x) => new FirstMomentOfArea(-x.value);

    public static FirstMomentOfArea operator *(double x, FirstMomentOfArea y) => new FirstMomentOfArea(x * y.value);

    public static FirstMomentOfArea operator *(FirstMomentOfArea x, double y) => new FirstMomentOfArea(x.value * y);

    public static FirstMomentOfArea operator /(FirstMomentOfArea x, double y) => new FirstMomentOfArea(x.value / y);

    public static double operator /(FirstMomentOfArea x, FirstMomentOfArea y) => x.value / y.value;

    public static bool operator ==(FirstMomentOfArea x, FirstMomentOfArea y) => x.value.Equals(y.value);

    public static bool operator !=(FirstMomentOfArea x, FirstMomentOfArea y) => !x.value.Equals(y.value);

    public static bool operator <(FirstMomentOfArea x, FirstMomentOfArea y) => x.value < y.value;

    public static bool operator >(FirstMomentOfArea x, FirstMomentOfArea y) => x.value > y.value;

    public static bool operator <=(FirstMomentOfArea x, FirstMomentOfArea y) => x.value <= y.value;

    public static bool operator >=(FirstMomentOfArea x, FirstMomentOfArea y) => x.value >= y.value;

    public int CompareTo(FirstMomentOfArea other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((FirstMomentOfArea)obj);

    public double ConvertTo(FirstMomentOfArea unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((FirstMomentOfArea)unit);

    public bool Equals(FirstMomentOfArea other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is FirstMomentOfArea other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is FirstMomentOfArea other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<FirstMomentOfArea>(reader);
}

/// <summary>SecondMomentOfArea, held in metres to the fourth.</summary>
public partial struct SecondMomentOfArea : IQuantity<SecondMomentOfArea>, IXmlSerializable
{
    private double value;

    public SecondMomentOfArea(double value)
    {
        this.value = value;
    }

    public SecondMomentOfArea(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("m^4", true)]
    public static SecondMomentOfArea MetreToTheFourth { get; } = new SecondMomentOfArea(1);

    public static SecondMomentOfArea FromSIUnits(double value) => new SecondMomentOfArea(value);

    public static SecondMomentOfArea Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<SecondMomentOfArea>(input, provider, unitProvider);

    public static SecondMomentOfArea Parse(string input, IFormatProvider provider = null) => Quantity.Parse<SecondMomentOfArea>(input, provider, null);

    public static SecondMomentOfArea Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<SecondMomentOfArea>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out SecondMomentOfArea result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static SecondMomentOfArea operator +(SecondMomentOfArea x, SecondMomentOfArea y) => new SecondMomentOfArea(x.value + y.value);

    public static SecondMomentOfArea operator -(SecondMomentOfArea x, SecondMomentOfArea y) => new SecondMomentOfArea(x.value - y.value);

    public static SecondMomentOfArea operator +(SecondMomentOfArea x) => x;

    public static SecondMomentOfArea operator -(SecondMomentOfArea x) => new SecondMomentOfArea(-x.value);

    public static SecondMomentOfArea operator *(double x, SecondMomentOfArea y) => new SecondMomentOfArea(x * y.value);

    public static SecondMomentOfArea operator *(SecondMomentOfArea x, double y) => new SecondMomentOfArea(x.value * y);

    public static SecondMomentOfArea operator /(SecondMomentOfArea x, double y) => new SecondMomentOfArea(x.value / y);

    public static double operator /(SecondMomentOfArea x, SecondMomentOfArea y) => x.value / y.value;

    public static bool operator ==(SecondMomentOfArea x, SecondMomentOfArea y) => x.value.Equals(y.value);

    public static bool operator !=(SecondMomentOfArea x, SecondMomentOfArea y) => !x.value.Equals(y.value);

    public static bool operator <(SecondMomentOfArea x, SecondMomentOfArea y) => x.value < y.value;

    public static bool operator >(SecondMomentOfArea x, SecondMomentOfArea y) => x.value > y.value;

    public static bool operator <=(SecondMomentOfArea x, SecondMomentOfArea y) => x.value <= y.value;

    public static bool operator >=(SecondMomentOfArea x, SecondMomentOfArea y) => x.value >= y.value;

    public int CompareTo(SecondMomentOfArea other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((SecondMomentOfArea)obj);

    public double ConvertTo(SecondMomentOfArea unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((SecondMomentOfArea)unit);

    public bool Equals(SecondMomentOfArea other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is SecondMomentOfArea other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is SecondMomentOfArea other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<SecondMomentOfArea>(reader);
}

/// <summary>SectionModulus, held in cubic metres.</summary>
public partial struct SectionModulus : IQuantity<SectionModulus>, IXmlSerializable
{
    private double value;

    public SectionModulus(double value)
    {
        this.value = value;
    }

    public SectionModulus(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("m^3", true)]
    public static SectionModulus CubicMetre { get; } = new SectionModulus(1);

    public static SectionModulus FromSIUnits(double value) => new SectionModulus(value);

    public static SectionModulus Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<SectionModulus>(input, provider, unitProvider);

    public static SectionModulus Parse(string input, IFormatProvider provider = null) => Quantity.Parse<SectionModulus>(input, provider, null);

    public static SectionModulus Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<SectionModulus>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out SectionModulus result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static SectionModulus operator +(SectionModulus x, SectionModulus y) => new SectionModulus(x.value + y.value);

    public static SectionModulus operator -(SectionModulus x, SectionModulus y) => new SectionModulus(x.value - y.value);

    public static SectionModulus operator +(SectionModulus x) => x;

    public static SectionModulus operator -(SectionModulus x) => new SectionModulus(-x.value);

    public static SectionModulus operator *(double x, SectionModulus y) => new SectionModulus(x * y.value);

    public static SectionModulus operator *(SectionModulus x, double y) => new SectionModulus(x.value * y);

    public static SectionModulus operator /(SectionModulus x, double y) => new SectionModulus(x.value / y);

    public static double operator /(SectionModulus x, SectionModulus y) => x.value / y.value;

    public static bool operator ==(SectionModulus x, SectionModulus y) => x.value.Equals(y.value);

    public static bool operator !=(SectionModulus x, SectionModulus y) => !x.value.Equals(y.value);

    public static bool operator <(SectionModulus x, SectionModulus y) => x.value < y.value;

    public static bool operator >(SectionModulus x, SectionModulus y) => x.value > y.value;

    public static bool operator <=(SectionModulus x, SectionModulus y) => x.value <= y.value;

    public static bool operator >=(SectionModulus x, SectionModulus y) => x.value >= y.value;

    public int CompareTo(SectionModulus other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((SectionModulus)obj);

    public double ConvertTo(SectionModulus unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((SectionModulus)unit);

    public bool Equals(SectionModulus other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is SectionModulus other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is SectionModulus other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<SectionModulus>(reader);
}

/// <summary>RotationalStiffness, held in newton metres per radian.</summary>
public partial struct RotationalStiffness : IQuantity<RotationalStiffness>, IXmlSerializable
{
    private double value;

    public RotationalStiffness(double value)
    {
        this.value = value;
    }

    public RotationalStiffness(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("N*m/rad", true)]
    public static RotationalStiffness NewtonMetrePerRadian { get; } = new RotationalStiffness(1);

    public static RotationalStiffness FromSIUnits(double value) => new RotationalStiffness(value);

    public static RotationalStiffness Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<RotationalStiffness>(input, provider, unitProvider);

    public static RotationalStiffness Parse(string input, IFormatProvider provider = null) => Quantity.Parse<RotationalStiffness>(input, provider, null);

    public static RotationalStiffness Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<RotationalStiffness>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out RotationalStiffness result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static RotationalStiffness operator +(RotationalStiffness x, RotationalStiffness y) => new RotationalStiffness(x.value + y.value);

    public static RotationalStiffness operator -(RotationalStiffness x, RotationalStiffness y) => new RotationalStiffness(x.value - y.value);

    public static RotationalStiffness operator +(RotationalStiffness x) => x;

    public static RotationalStiffness operator -(RotationalStiffness x) => new RotationalStiffness(-x.value);

    public static RotationalStiffness operator *(double x, RotationalStiffness y) => new RotationalStiffness(x * y.value);

    public static RotationalStiffness operator *(RotationalStiffness x, double y) => new RotationalStiffness(x.value * y);

    public static RotationalStiffness operator /(RotationalStiffness x, double y) => new RotationalStiffness(x.value / y);

    public static double operator /(RotationalStiffness x, RotationalStiffness y) => x.value / y.value;

    public static bool operator ==(RotationalStiffness x, RotationalStiffness y) => x.value.Equals(y.value);

    public static bool operator !=(RotationalStiffness x, RotationalStiffness y) => !x.value.Equals(y.value);

    public static bool operator <(RotationalStiffness x, RotationalStiffness y) => x.value < y.value;

    public static bool operator >(RotationalStiffness x, RotationalStiffness y) => x.value > y.value;

    public static bool operator <=(RotationalStiffness x, RotationalStiffness y) => x.value <= y.value;

    public static bool operator >=(RotationalStiffness x, RotationalStiffness y) => x.value >= y.value;

    public int CompareTo(RotationalStiffness other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((RotationalStiffness)obj);

    public double ConvertTo(RotationalStiffness unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((RotationalStiffness)unit);

    public bool Equals(RotationalStiffness other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is RotationalStiffness other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is RotationalStiffness other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<RotationalStiffness>(reader);
}

/// <summary>Temperature, held in kelvins.</summary>
public partial struct Temperature : IQuantity<Temperature>, IXmlSerializable
{
    private double value;

    public Temperature(double value)
    {
        this.value = value;
    }

    public Temperature(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("K", true)]
    public static Temperature Kelvin { get; } = new Temperature(1);

    public static Temperature FromSIUnits(double value) => new Temperature(value);

    public static Temperature Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<Temperature>(input, provider, unitProvider);

    public static Temperature Parse(string input, IFormatProvider provider = null) => Quantity.Parse<Temperature>(input, provider, null);

    public static Temperature Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<Temperature>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out Temperature result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static Temperature operator +(Temperature x, Temperature y) => new Temperature(x.value + y.value);

    public static Temperature operator -(Temperature x, Temperature y) => new Temperature(x.value - y.value);

    public static Temperature operator +(Temperature x) => x;

    public static Temperature operator -(Temperature x) => new Temperature(-x.value);

    public static Temperature operator *(double x, Temperature y) => new Temperature(x * y.value);

    public static Temperature operator *(Temperature x, double y) => new Temperature(x.value * y);

    public static Temperature operator /(Temperature x, double y) => new Temperature(x.value / y);

    public static double operator /(Temperature x, Temperature y) => x.value / y.value;

    public static bool operator ==(Temperature x, Temperature y) => x.value.Equals(y.value);

    public static bool operator !=(Temperature x, Temperature y) => !x.value.Equals(y.value);

    public static bool operator <(Temperature x, Temperature y) => x.value < y.value;

    public static bool operator >(Temperature x, Temperature y) => x.value > y.value;

    public static bool operator <=(Temperature x, Temperature y) => x.value <= y.value;

    public static bool operator >=(Temperature x, Temperature y) => x.value >= y.value;

    public int CompareTo(Temperature other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((Temperature)obj);

    public double ConvertTo(Temperature unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((Temperature)unit);

    public bool Equals(Temperature other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is Temperature other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is Temperature other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<Temperature>(reader);
}

/// <summary>TemperatureDifference, held in kelvins.</summary>
public partial struct TemperatureDifference : IQuantity<TemperatureDifference>, IXmlSerializable
{
    private double value;

    public TemperatureDifference(double value)
    {
        this.value = value;
    }

    public TemperatureDifference(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("K", true)]
    public static TemperatureDifference Kelvin { get; } = new TemperatureDifference(1);

    [Unit("°C")]
    public static TemperatureDifference DegreeCelsius { get; } = new TemperatureDifference(1);

    public static TemperatureDifference FromSIUnits(double value) => new TemperatureDifference(value);

    public static TemperatureDifference Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<TemperatureDifference>(input, provider, unitProvider);

    public static TemperatureDifference Parse(string input, IFormatProvider provider = null) => Quantity.Parse<TemperatureDifference>(input, provider, null);

    public static TemperatureDifference Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<TemperatureDifference>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out TemperatureDifference result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static TemperatureDifference operator +(TemperatureDifference x, TemperatureDifference y) => new TemperatureDifference(x.value + y.value);

    public static TemperatureDifference operator -(TemperatureDifference x, TemperatureDifference y) => new TemperatureDifference(x.value - y.value);

    public static TemperatureDifference operator +(TemperatureDifference x) => x;

    public static TemperatureDifference operator -(TemperatureDifference x) => new TemperatureDifference(-x.value);

    public static TemperatureDifference operator *(double x, TemperatureDifference y) => new TemperatureDifference(x * y.value);

    public static TemperatureDifference operator *(TemperatureDifference x, double y) => new TemperatureDifference(x.value * y);

    public static TemperatureDifference operator /(TemperatureDifference x, double y) => new TemperatureDifference(x.value / y);

    public static double operator /(TemperatureDifference x, TemperatureDifference y) => x.value / y.value;

    public static bool operator ==(TemperatureDifference x, TemperatureDifference y) => x.value.Equals(y.value);

    public static bool operator !=(TemperatureDifference x, TemperatureDifference y) => !x.value.Equals(y.value);

    public static bool operator <(TemperatureDifference x, TemperatureDifference y) => x.value < y.value;

    public static bool operator >(TemperatureDifference x, TemperatureDifference y) => x.value > y.value;

    public static bool operator <=(TemperatureDifference x, TemperatureDifference y) => x.value <= y.value;

    public static bool operator >=(TemperatureDifference x, TemperatureDifference y) => x.value >= y.value;

    public int CompareTo(TemperatureDifference other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((TemperatureDifference)obj);

    public double ConvertTo(TemperatureDifference unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((TemperatureDifference)unit);

    public bool Equals(TemperatureDifference other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is TemperatureDifference other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is TemperatureDifference other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<TemperatureDifference>(reader);
}

/// <summary>TypographicResolution, held in dots per metre.</summary>
public partial struct TypographicResolution : IQuantity<TypographicResolution>, IXmlSerializable
{
    private double value;

    public TypographicResolution(double value)
    {
        this.value = value;
    }

    public TypographicResolution(string value, IUnitProvider unitProvider = null)
    {
        this.value = Parse(value, unitProvider ?? UnitProvider.Default).value;
    }

    public double Value => value;

    [Unit("dpm", true)]
    public static TypographicResolution DotsPerMetre { get; } = new TypographicResolution(1);

    [Unit("dpi")]
    public static TypographicResolution DotsPerInch { get; } = new TypographicResolution(1 / 0.0254);

    public static TypographicResolution FromSIUnits(double value) => new TypographicResolution(value);

    public static TypographicResolution Parse(string input, IFormatProvider provider, IUnitProvider unitProvider) => Quantity.Parse<TypographicResolution>(input, provider, unitProvider);

    public static TypographicResolution Parse(string input, IFormatProvider provider = null) => Quantity.Parse<TypographicResolution>(input, provider, null);

    public static TypographicResolution Parse(string input, IUnitProvider unitProvider) => Quantity.Parse<TypographicResolution>(input, unitProvider?.Culture, unitProvider);

    public static bool TryParse(string input, IFormatProvider provider, IUnitProvider unitProvider, out TypographicResolution result) =>
        Quantity.Provider(provider, unitProvider).TryParse(input, provider, out result);

    public static TypographicResolution operator +(TypographicResolution x, TypographicResolution y) => new TypographicResolution(x.value + y.value);

    public static TypographicResolution operator -(TypographicResolution x, TypographicResolution y) => new TypographicResolution(x.value - y.value);

    public static TypographicResolution operator +(TypographicResolution x) => x;

    public static TypographicResolution operator -(TypographicResolution x) => new TypographicResolution(-x.value);

    public static TypographicResolution operator *(double x, TypographicResolution y) => new TypographicResolution(x * y.value);

    public static TypographicResolution operator *(TypographicResolution x, double y) => new TypographicResolution(x.value * y);

    public static TypographicResolution operator /(TypographicResolution x, double y) => new TypographicResolution(x.value / y);

    public static double operator /(TypographicResolution x, TypographicResolution y) => x.value / y.value;

    public static bool operator ==(TypographicResolution x, TypographicResolution y) => x.value.Equals(y.value);

    public static bool operator !=(TypographicResolution x, TypographicResolution y) => !x.value.Equals(y.value);

    public static bool operator <(TypographicResolution x, TypographicResolution y) => x.value < y.value;

    public static bool operator >(TypographicResolution x, TypographicResolution y) => x.value > y.value;

    public static bool operator <=(TypographicResolution x, TypographicResolution y) => x.value <= y.value;

    public static bool operator >=(TypographicResolution x, TypographicResolution y) => x.value >= y.value;

    public int CompareTo(TypographicResolution other) => value.CompareTo(other.value);

    public int CompareTo(object obj) => CompareTo((TypographicResolution)obj);

    public double ConvertTo(TypographicResolution unit) => value / unit.value;

    double IQuantity.ConvertTo(IQuantity unit) => ConvertTo((TypographicResolution)unit);

    public bool Equals(TypographicResolution other) => value.Equals(other.value);

    public override bool Equals(object obj) => obj is TypographicResolution other && Equals(other);

    public override int GetHashCode() => value.GetHashCode();

    public IQuantity MultiplyBy(double x) => this * x;

    public IQuantity Add(IQuantity x) => x is TypographicResolution other ? this + other : throw new InvalidOperationException("Can only add quantities of the same types.");

    public void SetFromString(string s, IUnitProvider provider) => value = Parse(s, provider).value;

    public override string ToString() => ToString(null, UnitProvider.Default);

    public string ToString(string format, IFormatProvider formatProvider = null) => ToString(format, formatProvider, null);

    public string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider) =>
        Quantity.Provider(formatProvider, unitProvider).Format(format, formatProvider, this);

    XmlSchema IXmlSerializable.GetSchema() => null;

    void IXmlSerializable.WriteXml(XmlWriter writer) => writer.WriteString(value.ToString("R", CultureInfo.InvariantCulture));

    void IXmlSerializable.ReadXml(XmlReader reader) => value = Quantity.ReadXml<TypographicResolution>(reader);
}
