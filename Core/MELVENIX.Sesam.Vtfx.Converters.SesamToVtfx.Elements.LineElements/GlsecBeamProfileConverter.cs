/*
 * Converts Glsec and Glsecr profiles to a parameter cross section, L-type by default. The second
 * constructor lets a derived converter choose another cross-section type while keeping seven
 * slots. ConvertBeamProfile is virtual, so a subclass can accept other profile types and still
 * fill the beam through the protected Convert.
 */
using System;
using Ceetron.CeetronEnvision.VTFx;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Vtfx.Types.Vtfx.Elements.LineElements;

namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements;

/// <summary>
/// Converter from SESAM LSEC/LSECR to <see cref="Beam{T}"/> beam for VTF-X crosssections.
/// </summary>
internal class GlsecBeamProfileConverter : BeamProfileConverter, IBeamProfileConverter
{
    /// <inheritdoc />
    public GlsecBeamProfileConverter(float offsetY = 0.0f, float offsetZ = 0.0f)
        : base(7, CrossSectionsBlock.CrossSectionType.ParameterCrossSectionL, offsetY, offsetZ)
    {
    }

    /// <inheritdoc />
    public GlsecBeamProfileConverter(CrossSectionsBlock.CrossSectionType beamType, float offsetY = 0.0f, float offsetZ = 0.0f)
        : base(7, beamType, offsetY, offsetZ)
    {
    }

    /// <inheritdoc />
    public virtual Beam<CrossSectionsBlock.CrossSectionType> ConvertBeamProfile(SectionGeometry profile)
    {
        // Both L-section variants go through adapters that expose height, width, two thicknesses
        // and K; other types throw an ArgumentException that names both accepted types.
        Ilsec sesamProfile = profile switch
        {
            Glsec glsec => new LsecAdapter(glsec),
            Glsecr glsecr => new LsecrAdapter(glsecr),
            _ => throw new ArgumentException(WrongType(profile, nameof(Glsec), nameof(Glsecr))),
        };

        Convert(sesamProfile.Hz, sesamProfile.By, sesamProfile.Ty, sesamProfile.Tz, sesamProfile.K);
        return this.Beam;
    }

    /// <summary>
    /// Convert method.
    /// </summary>
    /// <param name="hz">Height.</param>
    /// <param name="by">Width.</param>
    /// <param name="ty">Web Thickness.</param>
    /// <param name="tz">Flange Thickness.</param>
    /// <param name="k">Orientation.</param>
    protected void Convert(float hz, float by, float ty, float tz, int k)
    {
        // Each call appends five names and five values after whatever the beam already holds, so
        // one converter fills one profile; SectionWriter creates a new one for each section.
        this.Beam.ParameterNames.Add("Height");
        this.Beam.ParameterNames.Add("Width");
        this.Beam.ParameterNames.Add("ThicknessWeb");
        this.Beam.ParameterNames.Add("ThicknessFlange");
        this.Beam.ParameterNames.Add("Orientation");

        this.Beam.ParameterValues.Add(hz);
        this.Beam.ParameterValues.Add(by);
        this.Beam.ParameterValues.Add(ty);
        this.Beam.ParameterValues.Add(tz);
        // The integer orientation is stored in the float value list; for example, K = 2 becomes
        // 2.0.
        this.Beam.ParameterValues.Add(k);
    }
}
