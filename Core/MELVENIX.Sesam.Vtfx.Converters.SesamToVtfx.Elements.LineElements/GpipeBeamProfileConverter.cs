/*
 * Converts a Gpipe profile to a pipe parameter cross section: outer diameter Dy and thickness T
 * follow the two offsets, filling the four slots given to the base constructor.
 */
using System;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Vtfx.Types.Vtfx.Elements.LineElements;
using Ceetron.CeetronEnvision.VTFx;

namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements;

internal class GpipeBeamProfileConverter : BeamProfileConverter, IBeamProfileConverter
{
    public GpipeBeamProfileConverter(float offsetY = 0.0f, float offsetZ = 0.0f)
        :base(4, CrossSectionsBlock.CrossSectionType.ParameterCrossSectionPipe, offsetY, offsetZ)
    {
    }

    public Beam<CrossSectionsBlock.CrossSectionType> ConvertBeamProfile(SectionGeometry profile)
    {
        // Any profile that is not a Gpipe throws an ArgumentException before anything is appended.
        if (profile is not Gpipe pipe)
        {
            throw new ArgumentException(WrongType(profile, nameof(Gpipe)));
        }

        this.Beam.ParameterNames.Add("OuterDiameter");
        this.Beam.ParameterNames.Add("Thickness");

        this.Beam.ParameterValues.Add((float)pipe.Dy);
        this.Beam.ParameterValues.Add((float)pipe.T);

        return this.Beam;
    }
}
