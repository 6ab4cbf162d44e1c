using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements;

/// <summary>
/// Gchanr geometry profile adapter to <see cref="Ilsec">common profile.</see>
/// </summary>
public class ChanrAdapter(Gchanr gchanr) : Ilsec
{
    /// <inheritdoc />
    /// <remarks> Hight of profile.</remarks>
    public float Hz => (float)gchanr.Hz;

    /// <inheritdoc />
    /// <remarks> Bottom flange bredth.</remarks>
    public float By => (float)gchanr.By;

    /// <inheritdoc />
    /// <remarks> Web thickness</remarks>
    public float Ty => (float)gchanr.Ty;

    /// <inheritdoc />
    /// <remarks> Flange thickness.</remarks>
    public float Tz => (float)gchanr.Tz;

    /// <inheritdoc />
    /// <remarks> Orientation of the profile.</remarks>
    public int K => gchanr.K;
}
