/*
 * Converts Giorh and Giorhr profiles to a wide-flange parameter cross section. Each input is
 * wrapped in an adapter that exposes the same six dimensions. Six names and six values are then
 * appended after the two offsets, filling the eight slots given to the base constructor.
 */
using System;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements;
using MELVENIX.Sesam.Vtfx.Types.Vtfx.Elements.LineElements;
using Ceetron.CeetronEnvision.VTFx;

namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements;

/// <summary>
/// Converter from SESAM IORH and IORHR to <see cref="Beam{T}"/> beam for VTF-X crosssections.
/// </summary>
internal class GiorhBeamProfileConverter : BeamProfileConverter, IBeamProfileConverter
{
    /// <inheritdoc />
    public GiorhBeamProfileConverter(float offsetY = 0.0f, float offsetZ = 0.0f)
        :base(8, CrossSectionsBlock.CrossSectionType.ParameterCrossSectionWf, offsetY, offsetZ)
    {
    }

    /// <inheritdoc />
    public Beam<CrossSectionsBlock.CrossSectionType> ConvertBeamProfile(SectionGeometry profile)
    {
        // Any other profile type throws before anything is appended, which leaves the beam as the
        // constructor built it.
        Iiorh sesamProfile = profile switch
        {
            Giorh giorh => new IorhAdapter(giorh),
            Giorhr giorhr => new IorhrAdapter(giorhr),
            _ => throw new ArgumentException(WrongType(profile, nameof(Giorh), nameof(Giorhr))),
        };

        Beam.ParameterNames.Add("Height");
        Beam.ParameterNames.Add("WidthTop");
        Beam.ParameterNames.Add("ThicknessTop");
        Beam.ParameterNames.Add("ThicknessWeb");
        Beam.ParameterNames.Add("WidthBottom");
        Beam.ParameterNames.Add("ThicknessBottom");

        // Values follow the name order above: Hz to Height, Bt to WidthTop, Tt to ThicknessTop, Ty
        // to ThicknessWeb, Bb to WidthBottom, Tb to ThicknessBottom.
        Beam.ParameterValues.Add((float)sesamProfile.Hz);
        Beam.ParameterValues.Add((float)sesamProfile.Bt);
        Beam.ParameterValues.Add((float)sesamProfile.Tt);
        Beam.ParameterValues.Add((float)sesamProfile.Ty);
        Beam.ParameterValues.Add((float)sesamProfile.Bb);
        Beam.ParameterValues.Add((float)sesamProfile.Tb);

        return this.Beam;
    }
}
