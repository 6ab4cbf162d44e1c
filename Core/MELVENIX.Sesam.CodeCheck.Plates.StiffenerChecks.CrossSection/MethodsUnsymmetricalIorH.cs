using System;

using MELVENIX.Sesam.Sections;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection;

/// <summary>
/// This class provides the methods for cross-sections of unsymmetrical I or H type.
/// </summary>
public static class MethodsUnsymmetricalIorH
{
    
    /// <summary>
    /// This method computes the general section for unsymmetrical I and symmetrical H.
    /// </summary>
    /// <param name="spi">The set of independent parameters for this cross-section type.</param>
    /// <returns>The section object holding all properties needed to describe the cross-section.</returns>
    /// <exception cref="SesamCoreUlsCapacityModelException">Thrown if the set of independent parameters are not consistent with the type of cross-section.</exception>
    public static SectionGeneral ComputeGeneralSection(SectionParametersIndependent spi)
    {
        // Check the input
        if (CheckSectionUnsymmetricalIorHInput(spi))
        {
            // The offsets come from the shared helper, so both methods place each flange the same
            // way relative to the web.
            var flangeWidthTopOffset = CommonSectionMethods.GetFlangeWidthTopOffset(spi);
            var flangeWidthBottomOffset = CommonSectionMethods.GetFlangeWidthBottomOffset(spi);
            var generalSection = new SectionUnsymmetricalIorH(spi.Height, spi.WebThickness, 
                                                              spi.FlangeWidthTop,    flangeWidthTopOffset,    spi.FlangeThicknessTop, 
                                                              spi.FlangeWidthBottom, flangeWidthBottomOffset, spi.FlangeThicknessBottom).GetGeneralSection();
            return generalSection;
        }

        throw new SesamCoreUlsCapacityModelException("MethodsUnsymmetricalIorH.ComputeGeneralSection -- Unsupported independent parameters to section type, " +
                                                     "the cross-section type = " + EntSectionTypes.UnsymmetricalIorH);
    }

    /// <summary>
    /// This method computes the modulus for unsymmetrical I and symmetrical H.
    /// </summary>
    /// <param name="spi">The set of independent parameters for this cross-section type.</param>
    /// <returns>The section object holding all properties needed to describe the cross-section.</returns>
    /// <exception cref="SesamCoreUlsCapacityModelException">Thrown if the set of independent parameters are not consistent with the type of cross-section.</exception>
    public static CommonSectionMethods.SectionModuli ComputeSectionModuli(SectionParametersIndependent spi)
    {
        // Check the input
        if (CheckSectionUnsymmetricalIorHInput(spi))
        {
            var flangeWidthTopOffset = CommonSectionMethods.GetFlangeWidthTopOffset(spi);
            var flangeWidthBottomOffset = CommonSectionMethods.GetFlangeWidthBottomOffset(spi);

            return ComputeSectionModuliSectionUnsymmetricalIorH(spi.Height, spi.WebThickness, 
                                                                spi.FlangeWidthTop,    flangeWidthTopOffset,    spi.FlangeThicknessTop, 
                                                                spi.FlangeWidthBottom, flangeWidthBottomOffset, spi.FlangeThicknessBottom);
        }

        throw new SesamCoreUlsCapacityModelException("MethodsUnsymmetricalIorH.ComputeSectionModuli -- Unsupported independent parameters to section type, " +
                                                     "the cross-section type = " + EntSectionTypes.UnsymmetricalIorH);
    }
    
    /// <summary>
    /// This method computes the web height of an unsymmetrical I or H cross-section from the independent parameters.
    /// </summary>
    /// <param name="spi">The set of independent parameters for this cross-section type.</param>
    /// <returns>The web height of the I or H section.</returns>
    /// <exception cref="SesamCoreUlsCapacityModelException">Thrown if the set of independent parameters are not consistent with the type of cross-section.</exception>
    public static double GetWebHeight(SectionParametersIndependent spi)
    {
        // Check the input
        if (CheckSectionUnsymmetricalIorHInput(spi))
        {
            // This can be zero or negative when the flange thicknesses add up to the height,
            // because the input check does not compare them.
            return spi.Height - spi.FlangeThicknessTop - spi.FlangeThicknessBottom;
        }

        throw new SesamCoreUlsCapacityModelException("MethodsUnsymmetricalIorH.GetWebHeight -- Unsupported independent parameters to section type, " +
                                                     "the cross-section type = " + EntSectionTypes.UnsymmetricalIorH);
    }

    /// <summary>
    /// This method computes the web thickness of an unsymmetrical I or H cross-section from the independent parameters.
    /// </summary>
    /// <param name="spi">The set of independent parameters for this cross-section type.</param>
    /// <returns>The web thickness of the I or H section.</returns>
    /// <exception cref="SesamCoreUlsCapacityModelException">Thrown if the set of independent parameters are not consistent with the type of cross-section.</exception>
    public static double GetWebThickness(SectionParametersIndependent spi)
    {
        // Check the input
        if (CheckSectionUnsymmetricalIorHInput(spi))
        {
            return spi.WebThickness;
        }

        throw new SesamCoreUlsCapacityModelException("MethodsUnsymmetricalIorH.GetWebThickness -- Unsupported independent parameters to section type, " +
                                                     "the cross-section type = " + EntSectionTypes.UnsymmetricalIorH);
    }

    /// <summary>
    /// This method computes the maximum flange outstand of an unsymmetrical I or H cross-section from the independent parameters.
    /// </summary>
    /// <param name="spi">The set of independent parameters for this cross-section type.</param>
    /// <returns>The maximum flange outstand of the I or H section.</returns>
    /// <exception cref="SesamCoreUlsCapacityModelException">Thrown if the set of independent parameters are not consistent with the type of cross-section.</exception>
    public static double GetPlateOutstand(SectionParametersIndependent spi)
    {
        // Check the input
        if (CheckSectionUnsymmetricalIorHInput(spi))
        {
            // The input check runs first so that a null spi throws the capacity-model exception
            // rather than being dereferenced further down.
            return GetPlateOutstandBasic(spi);
        }

        throw new SesamCoreUlsCapacityModelException("MethodsUnsymmetricalIorH.GetPlateOutstand -- Unsupported independent parameters to section type, " +
                                                     "the cross-section type = " + EntSectionTypes.UnsymmetricalIorH);
    }

    /// <summary>
    /// This method computes the maximum flange outstand of an unsymmetrical I or H cross-section from the independent parameters.
    /// </summary>
    /// <param name="spi">The set of independent parameters for this cross-section type.</param>
    /// <returns>The maximum flange outstand of the I or H section.</returns>
    private static double GetPlateOutstandBasic(SectionParametersIndependent spi)
    {
        // If both flanges exist, the outstand is the larger of the one-side outstands of the two flanges.
        // For example, a top width of 200, a bottom width of 100 and a web of 10 give max(95, 45) =
        // 95.
        if (spi is not null &&
            spi.FlangeWidthTop    > 0.0 &&
            spi.FlangeWidthBottom > 0.0)
        {
            // Math.Max clamps the result at zero for a flange narrower than the web.
            return Math.Max(0.0, Math.Max(0.5 * (spi.FlangeWidthTop - spi.WebThickness), 0.5 * (spi.FlangeWidthBottom - spi.WebThickness)));
        }

        // When spi is null, the condition above fails and this line dereferences it. The public
        // wrapper prevents that by checking for null first.
        if (spi.FlangeWidthTop > 0.0)
        {
            return Math.Max(0.0, 0.5 * (spi.FlangeWidthTop - spi.WebThickness));
        }

        // With no flange at all, the bottom width is zero and this returns zero.
        return Math.Max(0.0, 0.5 * (spi.FlangeWidthBottom - spi.WebThickness));
    }

    /// <summary>
    /// This method computes the flange width of an unsymmetrical I or H cross-section from the independent parameters.
    /// </summary>
    /// <param name="spi">The set of independent parameters for this cross-section type.</param>
    /// <returns>The flange width of the I or H section.</returns>
    /// <exception cref="SesamCoreUlsCapacityModelException">Thrown if the set of independent parameters are not consistent with the type of cross-section.</exception>
    public static double GetFlangeWidth(SectionParametersIndependent spi)
    {
        // Check the input
        if (CheckSectionUnsymmetricalIorHInput(spi) && spi is not null)
        {
            // A width of exactly zero counts as no flange. When both widths are zero, control
            // falls through to the exception.
            if (spi.FlangeWidthTop > 0)
            {
                if (spi.FlangeWidthBottom > 0)
                {
                    // Both flanges present
                    return 0.5 * (spi.FlangeWidthTop + spi.FlangeWidthBottom);
                }
                else
                {
                    // Upper section
                    return spi.FlangeWidthTop;
                }
            }
            else if (spi.FlangeWidthBottom > 0)
            {
                    // Lower section
                    return spi.FlangeWidthBottom;
            }
        }

        throw new SesamCoreUlsCapacityModelException("MethodsUnsymmetricalIorH.GetFlangeWidth -- Unsupported independent parameters to section type, " +
                                                     "the cross-section type = " + EntSectionTypes.UnsymmetricalIorH);
    }

    /// <summary>
    /// This method computes the I or H section type of an unsymmetrical I or H cross-section from the independent parameters.
    /// </summary>
    /// <param name="spi">The set of independent parameters for this cross-section type.</param>
    /// <returns>The I or H section type of the I or H section.</returns>
    /// <exception cref="SesamCoreUlsCapacityModelException">Thrown if the set of independent parameters are not consistent with the type of cross-section.</exception>
    public static CommonSectionMethods.IorHSectionType GetIorHSectionType(SectionParametersIndependent spi)
    {
        // Check the input
        if (CheckSectionUnsymmetricalIorHInput(spi) && spi is not null)
        {
            // The section type follows flange widths only, in the same order as GetFlangeWidth, so
            // both methods agree on the same input.
            if (spi.FlangeWidthTop > 0)
            {
                if (spi.FlangeWidthBottom > 0)
                {
                    // Both flanges present
                    return CommonSectionMethods.IorHSectionType.SectionStandard;
                }
                else
                {
                    // Upper section
                    return CommonSectionMethods.IorHSectionType.SectionUpper;
                }
            }
            else if (spi.FlangeWidthBottom > 0)
            {
                // Lower section
                return CommonSectionMethods.IorHSectionType.SectionLower;
            }
        }

        throw new SesamCoreUlsCapacityModelException("MethodsUnsymmetricalIorH.GetIorHSectionType -- Unsupported independent parameters to section type, " +
                                                     "the cross-section type = " + EntSectionTypes.UnsymmetricalIorH);
    }

    /// <summary>
    /// This method computes the flange thickness of an unsymmetrical I or H cross-section from the independent parameters.
    /// </summary>
    /// <param name="spi">The set of independent parameters for this cross-section type.</param>
    /// <returns>The flange thickness of the I or H section.</returns>
    /// <exception cref="SesamCoreUlsCapacityModelException">Thrown if the set of independent parameters are not consistent with the type of cross-section.</exception>
    public static double GetFlangeThickness(SectionParametersIndependent spi)
    {
        // Check the input
        if (CheckSectionUnsymmetricalIorHInput(spi) && spi is not null)
        {
            // This method classifies by flange thickness instead of width, so a flange with width
            // but zero thickness counts here as absent.
            if (spi.FlangeThicknessTop > 0)
            {
                if (spi.FlangeThicknessBottom > 0)
                {
                    // Both flanges present
                    return 0.5 * (spi.FlangeThicknessTop + spi.FlangeThicknessBottom);
                }
                else
                {
                    // Upper section
                    return spi.FlangeThicknessTop;
                }
            }
            else if (spi.FlangeThicknessBottom > 0)
            {
                // Lower section
                return spi.FlangeThicknessBottom;
            }
        }

        throw new SesamCoreUlsCapacityModelException("MethodsUnsymmetricalIorH.GetFlangeThickness -- Unsupported independent parameters to section type, " +
                                                     "the cross-section type = " + EntSectionTypes.UnsymmetricalIorH);
    }

    /// <summary>
    /// This method checks that the independent parameters are consistent with an unsymmetrical I or H cross-section.
    /// </summary>
    /// <param name="spi">The set of independent parameters for this cross-section type.</param>
    /// <returns>True if input is consistent with the cross-section type.</returns>
    public static bool CheckSectionUnsymmetricalIorHInput(SectionParametersIndependent spi)
    {
        // Flange dimensions may be zero so that T-sections and bars are accepted, but height and
        // web thickness must be strictly positive.
        if (spi is not null            &&
            spi.Height          > 0.0  &&
            spi.WebThickness    > 0.0  &&
            spi.FlangeWidthTop      >= 0.0  &&
            spi.FlangeThicknessTop  >= 0.0  &&
            spi.FlangeWidthBottom   >= 0.0  &&
            spi.FlangeThicknessBottom >= 0.0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// This computes the section moduli for the input entity cross-section and stiffener parameters.
    /// </summary>
    /// <param name="height">The Height of the cross-section</param>
    /// <param name="webThickness">The WebThickness of the cross-section</param>
    /// <param name="flangeWidthTop">The FlangeWidthTop of the cross-section</param>
    /// <param name="flangeWidthTopOffset">The FlangeWidthTopOffset of the cross-section</param>
    /// <param name="flangeThicknessTop">The FlangeThicknessTop of the cross-section</param>
    /// <param name="flangeWidthBottom">The FlangeWidthBottom of the cross-section</param>
    /// <param name="flangeWidthBottomOffset">The FlangeWidthBottomOffset of the cross-section</param>
    /// <param name="flangeThicknessBottom">The FlangeThicknessBottom of the cross-section</param>
    public static CommonSectionMethods.SectionModuli ComputeSectionModuliSectionUnsymmetricalIorH(double height, double webThickness, double flangeWidthTop, double flangeWidthTopOffset, double flangeThicknessTop, double flangeWidthBottom, double flangeWidthBottomOffset, double flangeThicknessBottom)
    {
        // A zero or negative web height is not rejected, so area and inertia can come out zero and
        // the divisions below can give infinity or NaN.
        double webHeight = height - flangeThicknessBottom - flangeThicknessTop;

        double area = flangeWidthBottom * flangeThicknessBottom + flangeWidthTop * flangeThicknessTop + webHeight * webThickness;
        // Each flange centre is placed at its offset minus half its width, and the web is taken as
        // centred at zero in this axis.
        double centroidY = ((flangeWidthBottom * flangeThicknessBottom * (flangeWidthBottomOffset - 0.5 * flangeWidthBottom)) + (flangeWidthTop * flangeThicknessTop * (flangeWidthTopOffset - 0.5 * flangeWidthTop))) / area;
        // This measures from the bottom outer face. The bottom flange centre is at tb/2, the web
        // centre at tb + hw/2, and the top flange centre at height - tt/2.
        double centroidZ = ((flangeWidthBottom * flangeThicknessBottom * 0.5 * flangeThicknessBottom)
                          + (webHeight * webThickness * (flangeThicknessBottom + 0.5 * webHeight))
                          + (flangeWidthTop * flangeThicknessTop * (height - 0.5 * flangeThicknessTop))) / area;

        // This applies the parallel-axis theorem. Each rectangle's own bh^3/12 is added to its
        // area times the squared distance to the centroid height.
        double inertiaMomentZ = 1.0 / 12.0 * flangeWidthTop * Math.Pow(flangeThicknessTop, 3)              + flangeWidthTop * flangeThicknessTop * Math.Pow(height - centroidZ - 0.5 * flangeThicknessTop, 2)
                              + 1.0 / 12.0 * webThickness * Math.Pow(webHeight, 3)                           + webHeight * webThickness * Math.Pow(flangeThicknessBottom + 0.5 * webHeight - centroidZ, 2)
                              + 1.0 / 12.0 * flangeWidthBottom * Math.Pow(flangeThicknessBottom, 3)          + flangeThicknessBottom * flangeWidthBottom * Math.Pow(centroidZ - 0.5 * flangeThicknessBottom, 2);

        // Here the flange widths are cubed because this is the inertia about the axis normal to
        // the web. The web term uses the square of centroidY because the web centre lies at zero.
        double inertiaMomentY = 1.0 / 12.0 * flangeThicknessTop * Math.Pow(flangeWidthTop, 3)              + flangeThicknessTop * flangeWidthTop * Math.Pow(0.5 * flangeWidthTop - flangeWidthTopOffset + centroidY, 2)
                              + 1.0 / 12.0 * webHeight * Math.Pow(webThickness, 3)                           + webHeight * webThickness * Math.Pow(centroidY, 2)
                              + 1.0 / 12.0 * flangeThicknessBottom * Math.Pow(flangeWidthBottom, 3)          + flangeThicknessBottom * flangeWidthBottom * Math.Pow(0.5 * flangeWidthBottom - flangeWidthBottomOffset + centroidY, 2);
    
        // ymax and ymin are fibre distances to the top and bottom faces measured from centroidZ,
        // even though the names say y.
        double ymax = height - centroidZ;
        double ymin = centroidZ;

        // Both moduli use inertiaMomentZ. The top modulus divides by the distance to the top, and
        // the bottom modulus by the distance to the bottom.
        double wpelY = inertiaMomentZ / ymax;
        double wpelZ = inertiaMomentZ / ymin;
        
        double zmax = 0.0;
        double zmin = 0.0;

        // Check if flanges are here or not
        if (flangeWidthTop > 0.0)
        {
            // Top flange edges relative to the centroid: the edge at the offset and the edge one
            // flange width below it.
            zmax = flangeWidthTopOffset - centroidY;
            zmin = -flangeWidthTop + flangeWidthTopOffset - centroidY;
        }
        else
        {
            // With no top flange, the extreme fibres are the faces of the web.
            zmax = webThickness * 0.5 - centroidY;
            zmin = -webThickness * 0.5 - centroidY;
        }

        double zupratmp = 0.0;
        double zunratmp = 0.0;
        // Check if flanges are here or not
        if (flangeWidthBottom > 0.0)
        {
            zupratmp = flangeWidthBottomOffset - centroidY;
            zunratmp = -flangeWidthBottom + flangeWidthBottomOffset - centroidY;
        }
        else
        {
            zupratmp = webThickness * 0.5 - centroidY;
            zunratmp = -webThickness * 0.5 - centroidY;
        }
        
        // The governing distance on each side is the larger of the top and bottom flange edges, so
        // the modulus uses the fibre farther out.
        double wpel_tmp = Math.Max(Math.Abs(zmax), Math.Abs(zupratmp));
        
        double wple_tmp = Math.Max(Math.Abs(zmin), Math.Abs(zunratmp));
            
        double wpelZ_upper = inertiaMomentY / wpel_tmp; // - Z  
        double wpelZ_lower = inertiaMomentY / wple_tmp; // + Z
 
        // The centroid offsets are stored with their sign flipped, and ymax is passed alongside
        // them.
        CommonSectionMethods.SectionEccentricity localsectionEccentricity = new CommonSectionMethods.SectionEccentricity(-centroidY, ymax, -centroidZ);

        bool localsymmetryAboutY = false;
        double largestDimension = Math.Max(height, Math.Max(flangeWidthBottom, flangeWidthTop));
        double localDistOffMiddleOfWeb = Math.Abs((centroidZ) - 0.5 * height);
        // The relative tolerance of 1e-6 of the largest dimension absorbs floating-point error, so
        // a symmetric section reads as symmetric whatever its scale.
        if (localDistOffMiddleOfWeb < 1.0E-6 * largestDimension)
        {
            localsymmetryAboutY = true;
        }
        bool localsymmetryAboutZ = false;
        if (Math.Abs(centroidY) < 1.0E-6 * largestDimension)
        {
            localsymmetryAboutZ = true;
        }
        CommonSectionMethods.SectionSymmetry localsectionSymmetry = new CommonSectionMethods.SectionSymmetry(localsymmetryAboutY, localsymmetryAboutZ);

        CommonSectionMethods.SlenderBarOrTSection localBarOrTSection = CommonSectionMethods.SlenderBarOrTSection.NotSlenderBarOrTSection;
        var simpleSectionParameters = new SectionParametersIndependent();

        // It is unecessary to test for 'webThickness >= flangeThicknessTop and ...Bottom' as some PULS-tests have the flange thicker than the web 
        if (localsectionSymmetry.IsSymmetricAboutY == true && localsectionSymmetry.IsSymmetricAboutZ == true)
        {
            // With both axes symmetric and both flanges no wider than the web, the section is
            // treated as a flat bar of full height.
            if (flangeWidthTop <= webThickness && flangeWidthBottom <= webThickness)
            {
                localBarOrTSection = CommonSectionMethods.SlenderBarOrTSection.SlenderBarSection;
                simpleSectionParameters.Height = height;
                simpleSectionParameters.WebThickness = webThickness;
                simpleSectionParameters.FlangeWidthTop = 0.0;
                simpleSectionParameters.FlangeThicknessTop = 0.0;
                simpleSectionParameters.FlangeWidthBottom = 0.0;
                simpleSectionParameters.FlangeThicknessBottom = 0.0;
            }
        }
        else if (localsectionSymmetry.IsSymmetricAboutZ == true)
        {
            // The top-T case is tested first, so when both flanges are no wider than the web, it
            // is classified as an upper T.
            if (flangeWidthBottom <= webThickness)
            {
                // T-section(upper)
                localBarOrTSection = CommonSectionMethods.SlenderBarOrTSection.TSectionZSymmetricUpper;
                simpleSectionParameters.Height = height;
                simpleSectionParameters.WebThickness = webThickness;
                simpleSectionParameters.FlangeWidthTop = flangeWidthTop;
                simpleSectionParameters.FlangeThicknessTop = flangeThicknessTop;
                simpleSectionParameters.FlangeWidthBottom = 0.0;
                simpleSectionParameters.FlangeThicknessBottom = 0.0;
            }
            else if (flangeWidthTop <= webThickness)
            {
                // T-section(lower)
                localBarOrTSection = CommonSectionMethods.SlenderBarOrTSection.TSectionZSymmetricLower;
                simpleSectionParameters.Height = height;
                simpleSectionParameters.WebThickness = webThickness;
                simpleSectionParameters.FlangeWidthTop = 0.0;
                simpleSectionParameters.FlangeThicknessTop = 0.0;
                simpleSectionParameters.FlangeWidthBottom = flangeWidthBottom;
                simpleSectionParameters.FlangeThicknessBottom = flangeThicknessBottom;
            }
        }

        CommonSectionMethods.SimplifiedSection localsectionSimplifiedSection = new CommonSectionMethods.SimplifiedSection(localBarOrTSection, simpleSectionParameters);

        // The argument order differs from the pipe call. This one passes both governing distances
        // and all four flange edge distances.
        CommonSectionMethods.SectionModuli localsectionModuli = new CommonSectionMethods.SectionModuli(wpelY, wpelZ, wpelZ_upper, wpelZ_lower, wpel_tmp, wple_tmp, ymax, ymin, zmax, zmin, zupratmp, zunratmp, localsectionEccentricity, localsectionSymmetry, localsectionSimplifiedSection);
    
        return localsectionModuli;
    }
}
