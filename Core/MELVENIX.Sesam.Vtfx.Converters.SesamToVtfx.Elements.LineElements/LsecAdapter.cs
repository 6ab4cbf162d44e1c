using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements;

/// <summary>
/// Glsec geometry profile adapter to <see cref="Ilsec">common profile.</see>
/// </summary>
public class LsecAdapter(Glsec glsec) : Ilsec
{
    /// <inheritdoc />
    /// <remarks> Hight of profile.</remarks>
    public float Hz => (float)glsec.Hz;

    /// <inheritdoc />
    /// <remarks> Portrait flange bredth.</remarks>
    public float By => (float)glsec.By;

    /// <inheritdoc />
    /// <remarks> Web thickness</remarks>
    public float Ty => (float)glsec.Ty;

    /// <inheritdoc />
    /// <remarks> Flange thickness.</remarks>
    public float Tz => (float)glsec.Tz;

    /// <inheritdoc />
    public int K => glsec.K;
}
