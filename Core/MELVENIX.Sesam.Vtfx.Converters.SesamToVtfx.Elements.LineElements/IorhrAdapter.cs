using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements;

/// <summary>
/// Giorhr geometry profile adapter to <see cref="Iiorh">common profile.</see>
/// </summary>
public class IorhrAdapter(Giorhr giorhr) : Iiorh
{
    /// <inheritdoc />
    public float Hz => (float)giorhr.Hz;

    /// <inheritdoc />
    public float Bt => (float)giorhr.Bt;

    /// <inheritdoc />
    public float Tt => (float)giorhr.Tt;

    /// <inheritdoc />
    public float Ty => (float)giorhr.Ty;

    /// <inheritdoc />
    public float Tb => (float)giorhr.Tb;

    /// <inheritdoc />
    public float Bb => (float)giorhr.Bb;
}
