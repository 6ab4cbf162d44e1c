using System;

using MELVENIX.Sesam.Sections;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection;

/// <summary>
/// This class provides the methods for cross-sections of pipe type.
/// </summary>
public static class MethodsPipe
{    
    /// <summary>
    /// This method computes the general section for pipe.
    /// </summary>
    /// <param name="spi">The set of independent parameters for this cross-section type.</param>
    /// <returns>The section object holding all properties needed to describe the cross-section.</returns>
    /// <exception cref="SesamCoreUlsCapacityModelException">Thrown if the set of independent parameters are not consistent with the type of cross-section.</exception>
    public static SectionGeneral ComputeGeneralSection(SectionParametersIndependent spi)
    {
        // Check the input
        if (CheckSectionPipeInput(spi))
        {
            // Both the diameter and the thickness are known to be positive here, but nothing
            // checks that the thickness is below half the outer diameter.
            return new SectionPipe(spi.OuterDiameter, spi.Thickness).GetGeneralSection();
        }

        throw new SesamCoreUlsCapacityModelException("MethodsPipe.ComputeGeneralSection -- Unsupported independent parameters to section type, " +
                                                     "the cross-section type = " + EntSectionTypes.Pipe);
    }

    /// <summary>
    /// This method computes the modulus for pipe.
    /// </summary>
    /// <param name="spi">The set of independent parameters for this cross-section type.</param>
    /// <returns>The section object holding all properties needed to describe the cross-section.</returns>
    /// <exception cref="SesamCoreUlsCapacityModelException">Thrown if the set of independent parameters are not consistent with the type of cross-section.</exception>
    public static CommonSectionMethods.SectionModuli ComputeSectionModuli(SectionParametersIndependent spi)
    {
        // Check the input
        if (CheckSectionPipeInput(spi))
        {
            // This shares its input check with ComputeGeneralSection, so both methods accept or
            // reject the same parameter sets.
            return ComputeSectionModuliSectionPipe(spi.OuterDiameter, spi.Thickness);
        }
        
        throw new SesamCoreUlsCapacityModelException("MethodsPipe.ComputeSectionModuli -- Unsupported independent parameters to section type, " +
                                                     "the cross-section type = " + EntSectionTypes.Pipe);
    }

    /// <summary>
    /// This method checks that the independent parameters are consistent with a pipe cross-section.
    /// </summary>
    /// <param name="spi">The set of independent parameters for this cross-section type.</param>
    /// <returns>True if input is consistent with the cross-section type.</returns>
    private static bool CheckSectionPipeInput(SectionParametersIndependent spi)
    {
        // A null spi yields false instead of throwing, so callers report it through the
        // capacity-model exception.
        if (spi is not null                         &&
            spi.OuterDiameter > 0.0                 &&
            spi.Thickness     > 0.0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// This computes the section modulus for a pipe cross-section.
    /// </summary>
    /// <param name="outerDiameter">The OuterDiameter of the pipe.</param>
    /// <param name="thickness">The Thickness of the pipe.</param>
    public static CommonSectionMethods.SectionModuli ComputeSectionModuliSectionPipe(double outerDiameter, double thickness)
    {
        double radius = outerDiameter / 2;

        // This is the elastic modulus of a hollow circle, I / r with I = pi*(D^4 - d^4)/64 and d =
        // D - 2t, written as /32/2. For D = 100 and t = 10 it gives about 57960.
        double wpelY = (Math.PI * (Math.Pow(outerDiameter, 4) - Math.Pow(outerDiameter - 2 * thickness, 4))) / 32 / 2 / radius;
        double wpelZ = wpelY;
        // The plastic moduli are set equal to the elastic modulus, so this section carries no
        // shape factor above 1.
        double wpleY = wpelY;
        double wpleZ = wpelY;
                
        double ymax = outerDiameter / 2;
        double ymin = -outerDiameter / 2;

        double zmax = outerDiameter / 2;
        double zmin = -outerDiameter / 2;

        // The centroid sits at the pipe centre, so the only nonzero eccentricities are plus and
        // minus the radius.
        CommonSectionMethods.SectionEccentricity localsectionEccentricity = new CommonSectionMethods.SectionEccentricity(0.0, outerDiameter / 2, -outerDiameter / 2);
        CommonSectionMethods.SectionSymmetry localsectionSymmetry = new CommonSectionMethods.SectionSymmetry(true, true);
        // A pipe is never simplified to a bar or T-section, so an empty parameter set goes with
        // NotSlenderBarOrTSection.
        CommonSectionMethods.SimplifiedSection localsectionSimplifiedSection = new CommonSectionMethods.SimplifiedSection(CommonSectionMethods.SlenderBarOrTSection.NotSlenderBarOrTSection, new SectionParametersIndependent());
        // The four radius arguments fill the same slots that carry extreme-fibre distances in the
        // I/H section.
        CommonSectionMethods.SectionModuli localsectionModuli = new CommonSectionMethods.SectionModuli(wpelY, wpelZ, wpleY, wpleZ, radius, radius, radius, radius, ymax, ymin, zmax, zmin, localsectionEccentricity, localsectionSymmetry, localsectionSimplifiedSection);

        return localsectionModuli;
    }
}
