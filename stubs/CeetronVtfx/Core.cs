// Stand-in for the core types of the viewer SDK (Ceetron.CeetronEnvision), written from the calls that
// 109 (MELVENIX.Sesam.Vtfx) makes: component start-up, strings, arrays, vectors and property sets.
namespace Ceetron.CeetronEnvision;

/// <summary>Start-up of the SDK; an empty licence key gives files marked as demo output.</summary>
public static class CoreComponent
{
    public static bool IsDemoLicence { get; private set; } = true;

    public static bool initialize(string licenseKey)
    {
        IsDemoLicence = string.IsNullOrEmpty(licenseKey);
        return true;
    }
}

public sealed class Str(string value)
{
    public string Value { get; } = value ?? "";

    public static implicit operator Str(string value) => new(value);

    public static implicit operator string(Str value) => value?.Value;

    public override string ToString() => Value;
}

public class IntArr : List<int>
{
    public IntArr() { }

    public IntArr(int capacity) : base(capacity) { }

    public IntArr(IEnumerable<int> values) : base(values) { }
}

public class FloatArr : List<float>
{
    public FloatArr() { }

    public FloatArr(int capacity) : base(capacity) { }

    public FloatArr(IEnumerable<float> values) : base(values) { }
}

public class StrArr : List<string>
{
    public StrArr(int capacity) : base(capacity) { }
}

public readonly record struct Vec3f(float X, float Y, float Z);

public class Vec3fArr(int capacity) : List<Vec3f>(capacity);

public readonly record struct Color3f(float R, float G, float B);

/// <summary>A property value: a number, text, colour or array of values.</summary>
public sealed class Variant
{
    public Variant(int value) => Value = value;

    public Variant(uint value) => Value = value;

    public Variant(float value) => Value = value;

    public Variant(string value) => Value = value;

    public Variant(Color3f value) => Value = new[] { value.R, value.G, value.B };

    public Variant(VariantArr value) => Value = value.Select(v => v.Value).ToArray();

    public object Value { get; }
}

public class VariantArr(IEnumerable<Variant> values) : List<Variant>(values);

/// <summary>Named values of one kind of setting (part colours, result selection, legend...).</summary>
public sealed class PropertySet(string type)
{
    public string Type { get; } = type;

    public Dictionary<string, object> Values { get; } = [];

    public bool setValue(string name, Variant value)
    {
        Values[name] = value.Value;
        return true;
    }
}

public sealed class PropertySetCollection
{
    public List<PropertySet> Sets { get; } = [];

    public void addPropertySet(PropertySet set) => Sets.Add(set);
}
