// Stand-in for the outside QuantityTypes library (no registry serves it), written from its callers:
// keeps the units of each quantity type (symbol -> unit quantity) and the display unit of each type,
// parses "number [symbol]" text and formats a quantity in its display unit.
using System.Reflection;

namespace QuantityTypes;

public class UnitProvider : IUnitProvider
{
    private static IUnitProvider defaultProvider;

    private readonly object sync = new();

    private readonly Dictionary<Type, UnitTable> tables = new();

    /// <summary>An empty provider; quantity types register their [Unit] properties on first use.</summary>
    public UnitProvider(CultureInfo culture)
    {
        Culture = culture ?? CultureInfo.InvariantCulture;
    }

    /// <summary>A provider with the units of every quantity type of the given assembly.</summary>
    public UnitProvider(Assembly assembly, CultureInfo culture = null)
        : this(culture)
    {
        foreach (var type in assembly.GetTypes().Where(t => t.IsValueType && typeof(IQuantity).IsAssignableFrom(t)))
        {
            RegisterUnits(type);
        }
    }

    /// <summary>The provider that quantities use when none is given (settable by the application).</summary>
    public static IUnitProvider Default
    {
        get => defaultProvider ??= new UnitProvider(typeof(UnitProvider).Assembly, CultureInfo.InvariantCulture);
        set => defaultProvider = value;
    }

    public CultureInfo Culture { get; }

    public object GetFormat(Type formatType) => Culture.GetFormat(formatType);

    public bool TryParse<T>(string input, IFormatProvider provider, out T result) where T : IQuantity<T>
    {
        var ok = TryParse(typeof(T), input, provider, out var q);
        result = ok ? (T)q : default;
        return ok;
    }

    public bool TryParse(Type type, string input, IFormatProvider provider, out IQuantity result)
    {
        result = null;
        if (input == null)
        {
            return false;
        }

        var text = input.Trim();
        provider ??= Culture;
        var table = Table(type);
        // A bare unit symbol is one of that unit (126 reads display units this way, e.g. "mm").
        lock (sync)
        {
            if (table.Units.TryGetValue(text, out var bare))
            {
                result = bare;
                return true;
            }
        }

        // The longest leading number whose remainder is empty or a unit symbol of the type.
        for (var i = text.Length; i > 0; i--)
        {
            if (!double.TryParse(text.Substring(0, i).Trim(), NumberStyles.Float, provider, out var number))
            {
                continue;
            }

            var symbol = text.Substring(i).Trim();
            IQuantity unit;
            lock (sync)
            {
                if (symbol.Length == 0)
                {
                    unit = table.DisplaySymbol != null ? table.Units[table.DisplaySymbol] : null;
                }
                else if (!table.Units.TryGetValue(symbol, out unit))
                {
                    continue;
                }
            }

            result = unit != null ? unit.MultiplyBy(number) : Create(type, number);
            return true;
        }

        return false;
    }

    public string Format<T>(string format, IFormatProvider formatProvider, T quantity) where T : IQuantity<T>
    {
        formatProvider ??= Culture;
        if (!TryGetDisplayUnit(typeof(T), out var unit, out var symbol))
        {
            return quantity.Value.ToString(format, formatProvider);
        }

        var text = quantity.ConvertTo(unit).ToString(format, formatProvider);
        return string.IsNullOrEmpty(symbol) ? text : text + " " + symbol;
    }

    public void RegisterUnit<T>(T unit, string symbol) where T : IQuantity<T> => Register(typeof(T), unit, symbol, false);

    public void RegisterUnits(Type type)
    {
        foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Static))
        {
            var attribute = property.GetCustomAttribute<UnitAttribute>();
            if (attribute != null && property.GetValue(null) is IQuantity unit)
            {
                Register(type, unit, attribute.Name, attribute.IsDefault);
            }
        }
    }

    public IDictionary<string, T> GetUnits<T>() where T : IQuantity<T> =>
        GetUnits(typeof(T)).ToDictionary(p => p.Key, p => (T)p.Value);

    public IDictionary<string, IQuantity> GetUnits(Type type)
    {
        var table = Table(type);
        lock (sync)
        {
            return new Dictionary<string, IQuantity>(table.Units);
        }
    }

    public IQuantity GetUnit(string symbol)
    {
        lock (sync)
        {
            foreach (var table in tables.Values)
            {
                if (table.Units.TryGetValue(symbol, out var unit))
                {
                    return unit;
                }
            }
        }

        // An unknown symbol gives null: the scripts' unit lookups (153 through 025) test for it.
        return null;
    }

    public bool TryGetUnit(Type type, string symbol, out IQuantity unit)
    {
        unit = null;
        var table = Table(type);
        lock (sync)
        {
            return symbol != null && table.Units.TryGetValue(symbol.Trim(), out unit);
        }
    }

    public string GetDisplayUnit(Type type) => TryGetDisplayUnit(type, out _, out var symbol) ? symbol : null;

    public bool TryGetDisplayUnit(Type type, out IQuantity unit, out string symbol)
    {
        var table = Table(type);
        lock (sync)
        {
            symbol = table.DisplaySymbol;
            unit = symbol != null ? table.Units[symbol] : null;
            return symbol != null;
        }
    }

    public bool TrySetDisplayUnit<T>(string symbol) where T : IQuantity<T> => TrySetDisplayUnit(typeof(T), symbol);

    public bool TrySetDisplayUnit(Type type, string symbol)
    {
        var table = Table(type);
        lock (sync)
        {
            if (symbol == null || !table.Units.ContainsKey(symbol))
            {
                return false;
            }

            table.DisplaySymbol = symbol;
            return true;
        }
    }

    private static IQuantity Create(Type type, double value) => (IQuantity)Activator.CreateInstance(type, value);

    private void Register(Type type, IQuantity unit, string symbol, bool isDefault)
    {
        lock (sync)
        {
            if (!tables.TryGetValue(type, out var table))
            {
                tables[type] = table = new UnitTable();
            }

            table.Units[symbol] = unit;
            if (table.DisplaySymbol == null || (isDefault && !table.HasDefault))
            {
                table.DisplaySymbol = symbol;
                table.HasDefault |= isDefault;
            }
        }
    }

    /// <summary>The unit table of a type; a type not seen before brings its own [Unit] properties.</summary>
    private UnitTable Table(Type type)
    {
        lock (sync)
        {
            if (tables.TryGetValue(type, out var table))
            {
                return table;
            }
        }

        RegisterUnits(type);
        lock (sync)
        {
            if (!tables.TryGetValue(type, out var table))
            {
                tables[type] = table = new UnitTable();
            }

            return table;
        }
    }

    private sealed class UnitTable
    {
        public Dictionary<string, IQuantity> Units { get; } = new();

        public string DisplaySymbol { get; set; }

        public bool HasDefault { get; set; }
    }
}
