// Missing own code of namespace MELVENIX.Sesam.Vtfx.Types.Vtfx.Elements.LineElements (no part holds it), written from 109's beam profile converters.
using Ceetron.CeetronEnvision;

namespace MELVENIX.Sesam.Vtfx.Types.Vtfx.Elements.LineElements;

/// <summary>A beam cross-section of the given kind, with its parameters by name.</summary>
public class Beam<T>(T crossSectionType)
{
    public T CrossSectionType { get; } = crossSectionType;

    public StrArr ParameterNames { get; init; }

    public FloatArr ParameterValues { get; init; }
}
