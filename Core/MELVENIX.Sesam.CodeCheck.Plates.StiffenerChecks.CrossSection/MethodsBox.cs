using System;
using MELVENIX.Sesam.Sections;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.CodeCheck.Core;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection
{
    /// <summary>
    /// The following common and public methods are defined for the box section class:
    ///     ComputeGeneralSection(sectionParametersIndependent)           -- C.12.8.1
    ///     ComputeSectionModuli(sectionParametersIndependent)            -- C.12.8.6
    ///     GetWebHeight(sectionParametersIndependent)                    -- C.12.8.7
    ///     GetWebThickness(sectionParametersIndependent)                 -- C.12.8.8
    ///     GetPlateOutstand(sectionParametersIndependent)                -- C.12.8.9
    ///     GetFlangeWidth(sectionParametersIndependent)                  -- C.12.8.10
    ///     GetFlangeThickness(sectionParametersIndependent)              -- C.12.8.11
    /// The following private methods are defined:
    ///     CheckSectionBoxInput(sectionParametersIndependent)            -- C.12.2 (check input)
    ///     ComputeSectionModuliSectionBox(height, webThickness, flangeThicknessBottom, flangeThicknessTop, width) -- C.12.9.1
    /// </summary>
    public static class MethodsBox
    {
        #region common methods

        /// <summary>
        /// Compute general section for the box type, C.12.8.1.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The general section.</returns>
        public static MELVENIX.Sesam.Sections.SectionGeneral ComputeGeneralSection(SectionParametersIndependent spi)
        {
            // All five box dimensions must be strictly positive; wall thicknesses are not checked
            // against height or width, so the web height can come out zero or negative.
            if (CheckSectionBoxInput(spi))
            {
                var sectionBox = new SectionBox(height: spi.Height, width: spi.Width, webThickness: spi.WebThickness,
                    flangeThicknessTop: spi.FlangeThicknessTop, flangeThicknessBottom: spi.FlangeThicknessBottom);
                return sectionBox.GetGeneralSection();
            }
            throw new SesamCoreUlsCapacityModelException("MethodsBox.ComputeGeneralSection -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.Box.ToString());
        }

        /// <summary>
        /// Compute section moduli for the box type, C.12.8.6.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The section moduli.</returns>
        public static CommonSectionMethods.SectionModuli ComputeSectionModuli(SectionParametersIndependent spi)
        {
            if (CheckSectionBoxInput(spi))
            {
                return ComputeSectionModuliSectionBox(height: spi.Height, webThickness: spi.WebThickness, 
                        flangeThicknessBottom: spi.FlangeThicknessBottom, flangeThicknessTop: spi.FlangeThicknessTop, width: spi.Width);
            }
            throw new SesamCoreUlsCapacityModelException("MethodsBox.ComputeSectionModuli -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.Box.ToString());
        }

        /// <summary>
        /// Get the web height for the box type, C.12.8.7.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The web height.</returns>
        public static double GetWebHeight(SectionParametersIndependent spi)
        {
            if (CheckSectionBoxInput(spi))
            {
                // Clear web height between the flanges, e.g. 200 - 10 - 12 = 178.
                return spi.Height - spi.FlangeThicknessTop - spi.FlangeThicknessBottom;
            }
            throw new SesamCoreUlsCapacityModelException("MethodsBox.GetWebHeight -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.Box.ToString());
        }

        /// <summary>
        /// Get the web thickness for the box type, C.12.8.8.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The web thickness.</returns>
        public static double GetWebThickness(SectionParametersIndependent spi)
        {
            if (CheckSectionBoxInput(spi))
            {
                // A box has two webs, so it reports the combined thickness, e.g. 2 * 8 = 16.
                return 2.0 * spi.WebThickness;
            }
            throw new SesamCoreUlsCapacityModelException("MethodsBox.GetWebThickness -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.Box.ToString());
        }

        /// <summary>
        /// Get the plate outstand for the box type, C.12.8.9.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The plate outstand.</returns>
        public static double GetPlateOutstand(SectionParametersIndependent spi)
        {
            if (CheckSectionBoxInput(spi))
            {
                // The flanges are closed by the webs, so there is no outstand.
                return 0.0;
            }
            throw new SesamCoreUlsCapacityModelException("MethodsBox.GetPlateOutstand -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.Box.ToString());
        }

        /// <summary>
        /// Get the flange width for the box type, C.12.8.10.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The flange width.</returns>
        public static double GetFlangeWidth(SectionParametersIndependent spi)
        {
            if (CheckSectionBoxInput(spi))
            {
                return spi.Width;
            }
            throw new SesamCoreUlsCapacityModelException("MethodsBox.GetFlangeWidth -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.Box.ToString());
        }

        /// <summary>
        /// Get the flange thickness for the box type, C.12.8.11, arithmetic average of top and bottom flange thicknesses.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The flange thickness.</returns>
        public static double GetFlangeThickness(SectionParametersIndependent spi)
        {
            if (CheckSectionBoxInput(spi))
            {
                return 0.5 * (spi.FlangeThicknessBottom + spi.FlangeThicknessTop);
            }
            throw new SesamCoreUlsCapacityModelException("MethodsBox.GetFlangeThickness -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.Box.ToString());
        }
        #endregion

        #region private methods
        /// <summary>
        /// Check that the independent parameters for a Box section are OK.
        /// </summary>
        /// <param name="spi"></param>
        /// <returns>True if OK, false if not.</returns>
        private static bool CheckSectionBoxInput(SectionParametersIndependent spi)
        {
            if (spi != null && spi.Height > 0.0 && spi.WebThickness > 0.0
                && spi.FlangeThicknessBottom > 0.0 && spi.FlangeThicknessTop > 0.0 && spi.Width > 0.0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Compute Section moduli, and determine symmetry properties and 
        /// check for slender bar or T-section.
        /// C.12.9.1
        /// </summary>
        /// <param name="height"></param>
        /// <param name="webThickness"></param>
        /// <param name="flangeThicknessBottom"></param>
        /// <param name="flangeThicknessTop"></param>
        /// <param name="width"></param>
        /// <param name="SFY">Factor for extreme y-point.</param>
        /// <param name="SFZ">Factor for extreme z-point.</param>
        /// <returns></returns>
        public static CommonSectionMethods.SectionModuli ComputeSectionModuliSectionBox(double height,
            double webThickness, double flangeThicknessBottom, double flangeThicknessTop, double width,
            double SFY = 1.0, double SFZ = 1.0)
        {
            #region compute local section centroid and section moments of inertia
            // Note: local z2 axis is used (z-axis is placed at the bottom flange mid-thickness,
            // and positive orientation is upwards).
            double y_b = flangeThicknessBottom / 2.0;
            // Mid-height of the webs measured from the bottom flange mid-plane axis, taken between
            // the inner faces of the flanges.
            double y_w = (height + flangeThicknessBottom - flangeThicknessTop) / 2.0;
            double y_t = height - flangeThicknessTop / 2.0;

            double hw = height - flangeThicknessTop - flangeThicknessBottom;
            double A_b = width * flangeThicknessBottom;
            double A_t = width * flangeThicknessTop;
            double A_w = webThickness * hw;
            // Twice the web area, because both webs are counted.
            double A = A_b + A_t + 2 * A_w;

            // Centroid height from area-weighted part centroids; with equal flanges it equals half
            // the height.
            double z_c = ((A_b * y_b) + (A_t * y_t) + 2 * y_w * A_w) / A;
            double b_o = width - webThickness;
            // Bending inertia about the horizontal axis: the own inertias of the parts plus
            // parallel-axis terms for each flange and both webs.
            double I_z_e = (width * (Math.Pow(flangeThicknessBottom, 3) + Math.Pow(flangeThicknessTop, 3))
                + 2 * webThickness * Math.Pow(hw, 3)) / 12.0
                + A_b * Math.Pow(z_c - y_b, 2) + A_t * Math.Pow(y_t - z_c, 2)
                + 2 * A_w * Math.Pow(y_w - z_c, 2);
            // Lateral inertia: the flanges span the full width, and each web is offset from the
            // centre line by half of b_o, the distance between web centre lines.
            double I_y_e = ((flangeThicknessBottom + flangeThicknessTop) * Math.Pow(width, 3) + 2 * hw * Math.Pow(webThickness, 3)) / 12.0
                + A_w * Math.Pow(b_o, 2) / 2.0;
            #endregion

            // Distance from the centroid to the top face; z_c gives the distance to the bottom
            // face.
            double z_T = height - z_c;
            double Section_modulus_z_top = I_z_e / z_T;
            double Section_modulus_z_bot = I_z_e / z_c;
            double b_t = width / 2.0;
            double Section_modulus_Y_tf = I_y_e / b_t;

            // The box is laterally symmetric, so both lateral extremes lie at half the width.
            double z_nt = 0.5 * width;
            double z_nb = 0.5 * width;

            var eccentricity = new CommonSectionMethods.SectionEccentricity(eccentricityY: 0, eccentricityZt: z_T, eccentricityZb: -z_c);

            bool isSymmetricAboutZ = false;
            // Only unequal flange thicknesses move the centroid off mid-height; the tolerance is
            // relative to the largest dimension.
            var diff = Math.Abs(z_c - 0.5 * height);
            var val = Math.Max(height, width);
            if (diff < 1e-06 * val) { isSymmetricAboutZ = true; }
            var symmetry = new CommonSectionMethods.SectionSymmetry(isSymmetricAboutZ: isSymmetricAboutZ, isSymmetricAboutY: true);
            // A box is never reduced to a slender bar, so an empty parameter set is passed.
            var simplifiedSection = new CommonSectionMethods.SimplifiedSection(CommonSectionMethods.SlenderBarOrTSection.NotSlenderBarOrTSection, new SectionParametersIndependent());

            return new CommonSectionMethods.SectionModuli(
                    wyL: Section_modulus_z_top,
                    wyR: Section_modulus_z_bot,
                    wzt: Section_modulus_Y_tf,
                    wzb: Section_modulus_Y_tf,
                    yL: b_t, 
                    yR: b_t,
                    zt: z_T,
                    zb: z_c,
                    yLt: z_nt,
                    yRt: -z_nt,
                    yLb: z_nb,
                    yRb: -z_nb,
                    engineeringSectionEccentricity: eccentricity,
                    engineeringSectionSymmetry: symmetry,
                    engineeringSimplifiedSection: simplifiedSection);
        }
        #endregion
    }
}
