// Stand-in for the outside QuantityTypes library (no registry serves it), written from its callers:
// the quantity interfaces that every quantity struct (here, in 019 and in 149) implements.
namespace QuantityTypes;

/// <summary>A physical quantity whose <see cref="Value"/> is held in SI units.</summary>
public interface IQuantity : IComparable, IFormattable
{
    double Value { get; }

    /// <summary>The value expressed in the given unit (a quantity of the same type).</summary>
    double ConvertTo(IQuantity unit);

    IQuantity MultiplyBy(double x);

    IQuantity Add(IQuantity x);

    void SetFromString(string s, IUnitProvider provider);

    string ToString(string format, IFormatProvider formatProvider, IUnitProvider unitProvider);
}

/// <summary>A quantity of type <typeparamref name="T"/>.</summary>
public interface IQuantity<T> : IQuantity, IComparable<T>, IEquatable<T>
{
    double ConvertTo(T unit);
}

/// <summary>Marks a static property of a quantity type as a unit with its symbol.</summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class UnitAttribute : Attribute
{
    public UnitAttribute(string name, bool isDefault = false)
    {
        Name = name;
        IsDefault = isDefault;
    }

    public string Name { get; }

    public bool IsDefault { get; }
}
