// Stand-in for the outside QuantityTypes library (no registry serves it), written from its callers:
// the parse/format/XML steps that every quantity struct shares, and the products between quantity
// types that callers use, in either order, with the quotients that undo them.
using System.Xml;

namespace QuantityTypes;

internal static class Quantity
{
    /// <summary>An explicit unit provider, else a format provider that is one, else the default.</summary>
    public static IUnitProvider Provider(IFormatProvider provider, IUnitProvider unitProvider) =>
        unitProvider ?? provider as IUnitProvider ?? UnitProvider.Default;

    public static T Parse<T>(string input, IFormatProvider provider, IUnitProvider unitProvider) where T : IQuantity<T>
    {
        if (input == null)
        {
            throw new ArgumentNullException(nameof(input));
        }

        if (!Provider(provider, unitProvider).TryParse(input, provider, out T result))
        {
            throw new FormatException("Invalid format.");
        }

        return result;
    }

    /// <summary>A bare invariant number is the SI value; other text is parsed with its unit.</summary>
    public static double ReadXml<T>(XmlReader reader) where T : IQuantity<T>
    {
        var text = reader.ReadElementContentAsString();
        return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)
            ? d
            : Parse<T>(text, CultureInfo.InvariantCulture, null).Value;
    }
}

public static class QuantityExtensions
{
    /// <summary>The value in the given unit, or the default value when there is no quantity.</summary>
    public static double ConvertOrDefault<T>(this T? quantity, T unit, double defaultValue = 0) where T : struct, IQuantity<T> =>
        quantity.HasValue ? quantity.Value.ConvertTo(unit) : defaultValue;
}

public partial struct Length
{
    /// <summary>The number of dots over this length.</summary>
    public static double operator *(Length x, TypographicResolution y) => x.value * y.Value;

    /// <summary>The square of a length (a script's <c>m^2</c>).</summary>
    public static Area operator *(Length x, Length y) => new Area(x.value * y.value);

    public static Torque operator *(Length x, Force y) => new Torque(x.value * y.Value);

    public static Volume operator *(Length x, Area y) => new Volume(x.value * y.Value);
}

public partial struct Area
{
    /// <summary>The cube of a length (a script's <c>m^3</c>).</summary>
    public static Volume operator *(Area x, Length y) => new Volume(x.Value * y.Value);

    public static Length operator /(Area x, Length y) => new Length(x.Value / y.Value);
}

public partial struct Volume
{
    public static Area operator /(Volume x, Length y) => new Area(x.Value / y.Value);

    public static Length operator /(Volume x, Area y) => new Length(x.Value / y.Value);
}

public partial struct Force
{
    /// <summary>The moment of a force about an arm.</summary>
    public static Torque operator *(Force x, Length y) => new Torque(x.Value * y.Value);
}

public partial struct Torque
{
    /// <summary>The force that gives this moment about an arm.</summary>
    public static Force operator /(Torque x, Length y) => new Force(x.Value / y.Value);

    /// <summary>The arm about which a force gives this moment.</summary>
    public static Length operator /(Torque x, Force y) => new Length(x.Value / y.Value);
}

public partial struct TypographicResolution
{
    /// <summary>The number of dots over a length.</summary>
    public static double operator *(TypographicResolution x, Length y) => x.Value * y.Value;
}
