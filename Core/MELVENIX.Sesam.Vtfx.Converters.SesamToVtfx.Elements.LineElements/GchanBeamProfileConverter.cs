/*
 * Maps Gchan and Gchanr profiles to a C-type cross section by reusing the L-section converter's
 * constructor and Convert, so both produce the same five named values, including the orientation
 * K, after the offsets.
 */
using System;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Vtfx.Types.Vtfx.Elements.LineElements;
using Ceetron.CeetronEnvision.VTFx;

namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements;

/// <summary>
/// Converter from SESAM channel to <see cref="Beam{T}"/> beam for VTF-X crosssections.
/// </summary>
internal class GchanBeamProfileConverter : GlsecBeamProfileConverter
{
    /// <inheritdoc />
    public GchanBeamProfileConverter(float offsetY = 0.0f, float offsetZ = 0.0f)
        : base(CrossSectionsBlock.CrossSectionType.ParameterCrossSectionC, offsetY, offsetZ)
    {
    }

    /// <inheritdoc />
    public override Beam<CrossSectionsBlock.CrossSectionType> ConvertBeamProfile(SectionGeometry profile)
    {
        // Both channel variants are wrapped in adapters that expose one shape, so a single Convert
        // call serves either of them; any other type throws.
        Ilsec sesamProfile = profile switch
        {
            Gchan gchan => new ChanAdapter(gchan),
            Gchanr gchanr => new ChanrAdapter(gchanr),
            _ => throw new ArgumentException(WrongType(profile, nameof(Gchan), nameof(Gchanr))),
        };

        Convert(sesamProfile.Hz, sesamProfile.By, sesamProfile.Ty, sesamProfile.Tz, sesamProfile.K);
        return this.Beam;
    }
}
