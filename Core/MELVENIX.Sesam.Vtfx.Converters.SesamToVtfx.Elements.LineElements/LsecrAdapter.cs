using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements;

/// <summary>
/// Glsecr geometry profile adapter to <see cref="Ilsec">common profile.</see>
/// </summary>
public class LsecrAdapter(Glsecr gsecr) : Ilsec
{
    /// <summary>
    /// This keeps the primary constructor parameter in an explicit readonly field. Every property
    /// reads the profile given at construction.
    /// </summary>
    private readonly Glsecr glsecr = gsecr;

    /// <inheritdoc />
    /// <remarks> Hight of profile.</remarks>
    public float Hz => (float)this.glsecr.Hz;

    /// <inheritdoc />
    /// <remarks> Portrait flange bredth.</remarks>
    public float By => (float)this.glsecr.By;

    /// <inheritdoc />
    /// <remarks> Web thickness</remarks>
    public float Ty => (float)this.glsecr.Ty;

    /// <inheritdoc />
    /// <remarks> Flange thickness.</remarks>
    public float Tz => (float)this.glsecr.Tz;

    /// <inheritdoc />
    public int K => this.glsecr.K;
}
