/*
 * Base for the profile converters: it creates a beam of the given cross-section type and seeds
 * both parameter lists with OffsetY and OffsetZ, so derived converters append their own names and
 * values after these two.
 */
using Ceetron.CeetronEnvision;
using Ceetron.CeetronEnvision.VTFx;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Vtfx.Types.Vtfx.Elements.LineElements;

namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements;

internal abstract class BeamProfileConverter
{
    /// <summary>
    /// propertiesCount includes the two offsets; for example, Gbarm passes 5, which is OffsetY,
    /// OffsetZ and three profile values.
    /// </summary>
    protected BeamProfileConverter(int propertiesCount, CrossSectionsBlock.CrossSectionType beamType, float offsetY = 0, float offsetZ = 0)
    {
        this.Beam = new Beam<CrossSectionsBlock.CrossSectionType>(beamType)
        {
            ParameterNames = new StrArr(propertiesCount),
            ParameterValues = new FloatArr(propertiesCount)
        };

        this.Beam.ParameterNames.Add("OffsetY");
        this.Beam.ParameterNames.Add("OffsetZ");
        this.Beam.ParameterValues.Add(offsetY);
        this.Beam.ParameterValues.Add(offsetZ);
    }

    protected Beam<CrossSectionsBlock.CrossSectionType> Beam;

    protected static string WrongType(SectionGeometry profile, params string[] typeNames) => $"{profile} is not type: {string.Join(", ", typeNames)}";
}
