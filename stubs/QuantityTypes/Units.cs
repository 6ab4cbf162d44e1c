// Stand-in for the outside QuantityTypes library (no registry serves it), written from its callers:
// the unit kinds that 104's super element model sizes and thicknesses name (its SI unit of each).
namespace QuantityTypes;

/// <summary>A unit of measure: its symbol and the factor that takes a value in it to SI.</summary>
public abstract class Unit
{
    protected Unit(string symbol, double factor)
    {
        Symbol = symbol;
        Factor = factor;
    }

    public string Symbol { get; }

    public double Factor { get; }

    public override string ToString() => Symbol;
}

public sealed class LengthUnit : Unit
{
    private LengthUnit(string symbol, double factor) : base(symbol, factor) { }

    public static LengthUnit Meter { get; } = new LengthUnit("m", 1);
}

public sealed class ForceUnit : Unit
{
    private ForceUnit(string symbol, double factor) : base(symbol, factor) { }

    public static ForceUnit Newton { get; } = new ForceUnit("N", 1);
}

public sealed class TemperatureUnit : Unit
{
    private TemperatureUnit(string symbol, double factor) : base(symbol, factor) { }

    public static TemperatureUnit Kelvin { get; } = new TemperatureUnit("K", 1);
}

public sealed class TimeUnit : Unit
{
    private TimeUnit(string symbol, double factor) : base(symbol, factor) { }

    public static TimeUnit Second { get; } = new TimeUnit("s", 1);
}

public sealed class MassUnit : Unit
{
    private MassUnit(string symbol, double factor) : base(symbol, factor) { }

    public static MassUnit Kilogram { get; } = new MassUnit("kg", 1);
}

public sealed class AngleUnit : Unit
{
    private AngleUnit(string symbol, double factor) : base(symbol, factor) { }

    public static AngleUnit Radian { get; } = new AngleUnit("rad", 1);
}
