/*
 * Declares the single conversion step that turns a SectionGeometry profile into a Beam typed by
 * CrossSectionType. Implementers supply the mapping.
 */
using static Ceetron.CeetronEnvision.VTFx.CrossSectionsBlock;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Vtfx.Types.Vtfx.Elements.LineElements;

namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements
{
    internal interface IBeamProfileConverter
    {
        Beam<CrossSectionType> ConvertBeamProfile(SectionGeometry profile);
    }
}
