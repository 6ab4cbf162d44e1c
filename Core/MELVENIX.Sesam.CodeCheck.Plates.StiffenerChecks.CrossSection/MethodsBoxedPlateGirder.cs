using System;
using MELVENIX.Sesam.Sections;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.CodeCheck.Core;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection
{
    /// <summary>
    /// The following common and public methods are defined for the boxed plate girder section class:
    ///     ComputeGeneralSection(sectionParametersIndependent)           -- C.12.11.1
    ///     ComputeSectionModuli(sectionParametersIndependent)            -- C.12.11.11
    ///     GetWebHeight(sectionParametersIndependent)                    -- C.12.11.12
    ///     GetWebThickness(sectionParametersIndependent)                 -- C.12.11.13
    ///     GetPlateOutstand(sectionParametersIndependent)                -- C.12.11.14
    ///     GetFlangeWidth(sectionParametersIndependent)                  -- C.12.11.15
    ///     GetFlangeThickness(sectionParametersIndependent)              -- C.12.11.16
    /// The following private methods are defined:
    ///     CheckSectionBoxedPlateGirderInput(sectionParametersIndependent) -- C.12.2 (check input)
    ///     ComputeSectionModuliSectionBoxedPlateGirder(width, flangeThickness, height, webThickness, filletRadius, outerWebThickness) -- C.12.12.1
    /// </summary>
    public static class MethodsBoxedPlateGirder
    {
        #region common methods

        /// <summary>
        /// Compute general section for the boxed plate girder type, C.12.11.1.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The general section.</returns>
        public static MELVENIX.Sesam.Sections.SectionGeneral ComputeGeneralSection(SectionParametersIndependent spi)
        {
            // All listed dimensions must be positive; the fillet radius is not part of this check
            // and is taken from CommonSectionMethods.GetFilletRadius.
            if (CheckSectionBoxedPlateGirderInput(spi))
            {
                var sectionBoxedPlateGirder = new SectionBoxedPlateGirder(
                    height: spi.Height, width: spi.Width, webThickness: spi.WebThickness, outerWebThickness: spi.OuterWebThickness,
                    flangeThickness: spi.FlangeThickness, filletRadius: CommonSectionMethods.GetFilletRadius(spi));
                return sectionBoxedPlateGirder.GetGeneralSection();
            }
            throw new SesamCoreUlsCapacityModelException("MethodsBoxedPlateGirder.ComputeGeneralSection -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.BoxedPlateGirder.ToString());
        }

        /// <summary>
        /// Compute section moduli for the boxed plate girder type, C.12.11.11.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The section moduli.</returns>
        public static CommonSectionMethods.SectionModuli ComputeSectionModuli(SectionParametersIndependent spi)
        {
            if (CheckSectionBoxedPlateGirderInput(spi))
            {
                return ComputeSectionModuliSectionBoxedPlateGirder(spi.Width, spi.FlangeThickness, spi.Height,
                spi.WebThickness, CommonSectionMethods.GetFilletRadius(spi), spi.OuterWebThickness);
            }
            throw new SesamCoreUlsCapacityModelException("MethodsBoxedPlateGirder.ComputeSectionModuli -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.BoxedPlateGirder.ToString());
        }

        /// <summary>
        /// Get the web height for the boxed plate girder type, C.12.11.12.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The web height.</returns>
        public static double GetWebHeight(SectionParametersIndependent spi)
        {
            if (CheckSectionBoxedPlateGirderInput(spi))
            {
                // The flanges are equal, so the clear web height is the height less two flange
                // thicknesses.
                return spi.Height - 2 * spi.FlangeThickness;
            }
            throw new SesamCoreUlsCapacityModelException("MethodsBoxedPlateGirder.GetWebHeight -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.BoxedPlateGirder.ToString());
        }

        /// <summary>
        /// Get the web thickness for the boxed plate girder type, C.12.11.13.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The web thickness.</returns>
        public static double GetWebThickness(SectionParametersIndependent spi)
        {
            if (CheckSectionBoxedPlateGirderInput(spi))
            {
                // The three webs act together: the inner web plus the two outer webs.
                return spi.WebThickness + 2 * spi.OuterWebThickness;
            }
            throw new SesamCoreUlsCapacityModelException("MethodsBoxedPlateGirder.GetWebThickness -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.BoxedPlateGirder.ToString());
        }

        /// <summary>
        /// Get the plate outstand for the boxed plate girder type, C.12.11.14.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The plate outstand.</returns>
        public static double GetPlateOutstand(SectionParametersIndependent spi)
        {
            if (CheckSectionBoxedPlateGirderInput(spi))
            {
                return 0.0;
            }
            throw new SesamCoreUlsCapacityModelException("MethodsBoxedPlateGirder.GetPlateOutstand -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.BoxedPlateGirder.ToString());
        }

        /// <summary>
        /// Get the flange width for the boxed plate girder type, C.12.11.15.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The flange width.</returns>
        public static double GetFlangeWidth(SectionParametersIndependent spi)
        {
            if (CheckSectionBoxedPlateGirderInput(spi))
            {
                return spi.Width;
            }
            throw new SesamCoreUlsCapacityModelException("MethodsBoxedPlateGirder.GetFlangeWidth -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.BoxedPlateGirder.ToString());
        }

        /// <summary>
        /// Get the flange thickness for the boxed plate girder type, C.12.11.16.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The flange thickness.</returns>
        public static double GetFlangeThickness(SectionParametersIndependent spi)
        {
            if (CheckSectionBoxedPlateGirderInput(spi))
            {
                return spi.FlangeThickness;
            }
            throw new SesamCoreUlsCapacityModelException("MethodsBoxedPlateGirder.GetFlangeThickness -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.BoxedPlateGirder.ToString());
        }
        #endregion

        #region private methods
        /// <summary>
        /// Check that the independent parameters for a Boxed plate girder section are OK.
        /// </summary>
        /// <param name="spi"></param>
        /// <returns>True if OK, false if not.</returns>
        private static bool CheckSectionBoxedPlateGirderInput(SectionParametersIndependent spi)
        {
            if (spi != null && spi.Width > 0.0 && spi.FlangeThickness > 0.0 && spi.Height > 0.0
                && spi.WebThickness > 0.0 && spi.OuterWebThickness > 0.0)
                return true;
            else
                return false;
        }


        /// <summary>
        /// Compute section moduli for a Boxed Plate Girder section.
        /// 
        /// No symmetry properties or  check for slender bar or T-section needed, as this is a
        /// boxed plate girder section, which is inherently more complex than for the "symmetric" sections.
        /// 
        /// C.12.12.1
        /// </summary>
        /// <param name="width"></param>
        /// <param name="flangeThickness"></param>
        /// <param name="height"></param>
        /// <param name="webThickness"></param>
        /// <param name="filletRadius"></param>
        /// <param name="outerWebThickness"></param>
        /// <param name="sfy">Factor for extreme y-point.</param>
        /// <param name="sfz">Factor for extreme z-point.</param>
        /// <returns></returns>
        public static CommonSectionMethods.SectionModuli ComputeSectionModuliSectionBoxedPlateGirder(
            double width, double flangeThickness, double height, double webThickness, double filletRadius, double outerWebThickness,
            double sfy = 1.0, double sfz = 1.0)
        {
            #region compute local section centroid and section moments of inertia
            // Note: z2 local axis is used internally (z axis at flange mid-thickness and extreme upward)

            var hw = height - 2.0 * flangeThickness;
            // Distance from the section mid-height to the flange mid-plane, used as the
            // parallel-axis arm of each flange.
            var hmid = 0.5 * height - 0.5 * flangeThickness;
            // Lateral offset of each outer web centre line from the section centre.
            var bmid = 0.5 * width - 0.5 * outerWebThickness;
            // The lever arms of the fillet areas are shifted by 0.224 times the radius, which
            // places each fillet area centroid just inside the corner.
            var hw2 = 0.5 * hw - 0.224 * filletRadius;
            var tw2 = 0.5 * webThickness + 0.224 * filletRadius;
            // Fillet area factor times r^2; it is the area of one fillet, used with the lever arms
            // above.
            var _I_s = Math.Pow(filletRadius, 2) * 0.21460183660255172;

            double y_n = 0.5 * width;
            double b_n = 0.5 * height;

            // Both flanges are counted: their own inertia plus the parallel-axis term about
            // mid-height.
            double I_edges = 2.0 * (width * Math.Pow(flangeThickness, 3) / 12.0)
                + 2.0 * (width * flangeThickness * Math.Pow(hmid, 2));
            // All three webs share the same height, so their thicknesses add up into a single
            // rectangle term.
            double I_outer_webs = (outerWebThickness + webThickness + outerWebThickness) * Math.Pow(hw, 3) / 12.0;
            double I_fillets = 4 * _I_s * Math.Pow(hw2, 2);
            double I_z = I_edges + I_outer_webs + I_fillets;

            double I_flanges = 2.0 * (flangeThickness * Math.Pow(width, 3) / 12.0);
            // The inner web is on the centre line and contributes no offset term; the outer webs
            // add their offset terms.
            double I_middle = hw * Math.Pow(webThickness, 3) / 12.0 + 2 * (hw * Math.Pow(outerWebThickness, 3) / 12.0)
                + 2.0 * (hw * outerWebThickness * Math.Pow(bmid, 2));
            double I_fillets_y = 4 * _I_s * Math.Pow(tw2, 2);
            double I_y = I_flanges + I_middle + I_fillets_y;
            #endregion

            // The section is doubly symmetric, so one modulus serves both faces; half-height and
            // half-width are the fibre distances.
            double W_z = I_z / b_n;
            double W_y = I_y / y_n;

            // The centroid is at mid-height, so the top and bottom eccentricities are equal and
            // opposite.
            var eccentricity = new CommonSectionMethods.SectionEccentricity(eccentricityY: 0, eccentricityZt: b_n, eccentricityZb: -b_n);
            var symmetry = new CommonSectionMethods.SectionSymmetry(isSymmetricAboutZ: true, isSymmetricAboutY: true);
            var simplifiedSection = new CommonSectionMethods.SimplifiedSection(CommonSectionMethods.SlenderBarOrTSection.NotSlenderBarOrTSection, new SectionParametersIndependent());

            return new CommonSectionMethods.SectionModuli(
                    wyL: W_z,
                    wyR: W_z,
                    wzt: W_y,
                    wzb: W_y,
                    yL: y_n, 
                    yR: y_n,
                    zt: b_n,
                    zb: b_n,
                    yLt: y_n,
                    yRt: -y_n,
                    yLb: y_n,
                    yRb: -y_n,
                    engineeringSectionEccentricity: eccentricity,
                    engineeringSectionSymmetry: symmetry,
                    engineeringSimplifiedSection: simplifiedSection);
        }
        #endregion
    }
}
