// A beam cross-section for the VTFx files, made by the beam profile converters (the G*BeamProfileConverter classes).
using Ceetron.CeetronEnvision;

namespace MELVENIX.Sesam.Vtfx.Types.Vtfx.Elements.LineElements;

/// <summary>A beam cross-section of the given kind, with its parameters by name.</summary>
public class Beam<T>(T crossSectionType)
{
    public T CrossSectionType { get; } = crossSectionType;

    public StrArr ParameterNames { get; init; }

    public FloatArr ParameterValues { get; init; }
}
