// Stand-in for the outside QuantityTypes library (no registry serves it), written from its callers:
// the unit provider interface that parses and formats quantities with unit symbols.
namespace QuantityTypes;

public interface IUnitProvider : IFormatProvider
{
    CultureInfo Culture { get; }

    bool TryParse<T>(string input, IFormatProvider provider, out T result) where T : IQuantity<T>;

    bool TryParse(Type type, string input, IFormatProvider provider, out IQuantity result);

    string Format<T>(string format, IFormatProvider formatProvider, T quantity) where T : IQuantity<T>;

    void RegisterUnit<T>(T unit, string symbol) where T : IQuantity<T>;

    void RegisterUnits(Type type);

    IDictionary<string, T> GetUnits<T>() where T : IQuantity<T>;

    IDictionary<string, IQuantity> GetUnits(Type type);

    IQuantity GetUnit(string symbol);

    bool TryGetUnit(Type type, string symbol, out IQuantity unit);

    string GetDisplayUnit(Type type);

    bool TryGetDisplayUnit(Type type, out IQuantity unit, out string symbol);

    bool TrySetDisplayUnit<T>(string symbol) where T : IQuantity<T>;

    bool TrySetDisplayUnit(Type type, string symbol);
}
