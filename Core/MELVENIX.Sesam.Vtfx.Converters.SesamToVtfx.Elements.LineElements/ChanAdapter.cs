using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements;

/// <summary>
/// Gchan geometry profile adapter to <see cref="Ilsec">common profile.</see>
/// </summary>
public class ChanAdapter(Gchan gchan) : Ilsec
{
    /// <inheritdoc />
    /// <remarks> Hight of profile.</remarks>
    public float Hz => (float)gchan.Hz;

    /// <inheritdoc />
    /// <remarks> Bottom flange bredth.</remarks>
    public float By => (float)gchan.By;

    /// <inheritdoc />
    /// <remarks> Web thickness</remarks>
    public float Ty => (float)gchan.Ty;

    /// <inheritdoc />
    /// <remarks> Flange thickness.</remarks>
    public float Tz => (float)gchan.Tz;

    /// <inheritdoc />
    /// <remarks> Orientation of the profile.</remarks>
    public int K => gchan.K;
}
