/*
 * Converts a Gusyi profile to a J-type parameter cross section with eight values after the two
 * offsets: height and web thickness, then width, position and thickness for the top flange, and
 * the same three for the bottom flange.
 */
using System;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Vtfx.Types.Vtfx.Elements.LineElements;
using Ceetron.CeetronEnvision.VTFx;

namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements;

internal class GusyiBeamProfileConverter : BeamProfileConverter, IBeamProfileConverter
{
    public GusyiBeamProfileConverter(float offsetY = 0.0f, float offsetZ = 0.0f)
        :base(10, CrossSectionsBlock.CrossSectionType.ParameterCrossSectionJ, offsetY, offsetZ)
    {
    }

    public Beam<CrossSectionsBlock.CrossSectionType> ConvertBeamProfile(SectionGeometry profile)
    {
        // A wrong type throws before any append, so the beam is left unchanged.
        if (profile is not Gusyi box)
        {
            throw new ArgumentException(WrongType(profile, nameof(Gusyi)));
        }

        // Names are grouped as web, top flange and bottom flange, and the values below keep the
        // same grouping; for example, B1 pairs with WidthTopPos and B2 with WidthBottomPos.
        this.Beam.ParameterNames.Add("Height");
        this.Beam.ParameterNames.Add("ThicknessWeb");

        this.Beam.ParameterNames.Add("WidthTop");
        this.Beam.ParameterNames.Add("WidthTopPos");
        this.Beam.ParameterNames.Add("ThicknessTop");

        this.Beam.ParameterNames.Add("WidthBottom");
        this.Beam.ParameterNames.Add("WidthBottomPos");
        this.Beam.ParameterNames.Add("ThicknessBottom");

        this.Beam.ParameterValues.Add((float)box.Hz);
        this.Beam.ParameterValues.Add((float)box.Ty);

        this.Beam.ParameterValues.Add((float)box.Bt);
        this.Beam.ParameterValues.Add((float)box.B1);
        this.Beam.ParameterValues.Add((float)box.Tt);

        this.Beam.ParameterValues.Add((float)box.Bb);
        this.Beam.ParameterValues.Add((float)box.B2);
        this.Beam.ParameterValues.Add((float)box.Tb);

        return this.Beam;
    }
}
