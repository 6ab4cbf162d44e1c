/*
 * Turns a Gbox profile into a box parameter cross section: height, width and top, web and bottom
 * thicknesses follow the two offsets, which makes the seven values declared in the constructor.
 */
using System;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Vtfx.Types.Vtfx.Elements.LineElements;
using Ceetron.CeetronEnvision.VTFx;

namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements;

internal class GboxBeamProfileConverter : BeamProfileConverter, IBeamProfileConverter
{
    public GboxBeamProfileConverter(float offsetY = 0.0f, float offsetZ = 0.0f)
        :base(7, CrossSectionsBlock.CrossSectionType.ParameterCrossSectionBox, offsetY, offsetZ)
    {
    }

    public Beam<CrossSectionsBlock.CrossSectionType> ConvertBeamProfile(SectionGeometry profile)
    {
        if (profile is not Gbox box)
        {
            throw new ArgumentException(WrongType(profile, nameof(Gbox)));
        }

        // Names and values are appended in matching order, so the n-th name labels the n-th value;
        // here Height pairs with Hz, Width with By and ThicknessWebs with Ty.
        this.Beam.ParameterNames.Add("Height");
        this.Beam.ParameterNames.Add("Width");
        this.Beam.ParameterNames.Add("ThicknessTop");
        this.Beam.ParameterNames.Add("ThicknessWebs");
        this.Beam.ParameterNames.Add("ThicknessBottom");

        this.Beam.ParameterValues.Add((float)box.Hz);
        this.Beam.ParameterValues.Add((float)box.By);
        this.Beam.ParameterValues.Add((float)box.Tt);
        this.Beam.ParameterValues.Add((float)box.Ty);
        this.Beam.ParameterValues.Add((float)box.Tb);

        return this.Beam;
    }
}
