using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements;

/// <summary>
/// Giorh geometry profile adapter to <see cref="Iiorh">common profile.</see>
/// </summary>
public class IorhAdapter(Giorh giorh) : Iiorh
{
    /// <inheritdoc />
    public float Hz => (float)giorh.Hz;

    /// <inheritdoc />
    public float Bt => (float)giorh.Bt;

    /// <inheritdoc />
    public float Tt => (float)giorh.Tt;

    /// <inheritdoc />
    public float Ty => (float)giorh.Ty;

    /// <inheritdoc />
    public float Tb => (float)giorh.Tb;

    /// <inheritdoc />
    public float Bb => (float)giorh.Bb;
}
