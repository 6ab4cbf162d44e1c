/*
 * Turns a Gbarm profile into an I-type parameter cross section, appending height, top width and
 * bottom width after the two offsets.
 */
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Vtfx.Types.Vtfx.Elements.LineElements;
using System;
using Ceetron.CeetronEnvision.VTFx;

namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements;

internal class GbarmBeamProfileConverter : BeamProfileConverter, IBeamProfileConverter
{
    public GbarmBeamProfileConverter(float offsetY = 0.0f, float offsetZ = 0.0f)
        :base(5, CrossSectionsBlock.CrossSectionType.ParameterCrossSectionI, offsetY, offsetZ)
    {
    }

    public Beam<CrossSectionsBlock.CrossSectionType> ConvertBeamProfile(SectionGeometry profile)
    {
        // The type check runs before anything is appended, so a rejected profile leaves the beam's
        // lists unchanged; the exception message names the profile and the expected type.
        if (profile is not Gbarm bar)
        {
            throw new ArgumentException(WrongType(profile, nameof(Gbarm)));
        }

        this.Beam.ParameterNames.Add("Height");
        this.Beam.ParameterNames.Add("WidthTop");
        this.Beam.ParameterNames.Add("WidthBottom");

        this.Beam.ParameterValues.Add((float)bar.Hz);
        this.Beam.ParameterValues.Add((float)bar.Bt);
        this.Beam.ParameterValues.Add((float)bar.Bb);

        return this.Beam;
    }
}
