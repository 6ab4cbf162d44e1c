using System;
using MELVENIX.Sesam.Sections;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.CodeCheck.Core;
using System.Globalization;
using static System.Math;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection
{
    /// <summary>
    /// The following common and public methods are defined for the bar section class:
    ///     ComputeGeneralSection(sectionParametersIndependent)           -- C.12.5.1
    ///     ComputeSectionModuli(sectionParametersIndependent)            -- C.12.5.6
    ///     GetWebHeight(sectionParametersIndependent)                    -- C.12.5.7
    ///     GetWebThickness(sectionParametersIndependent)                 -- C.12.5.8
    ///     GetPlateOutstand(sectionParametersIndependent)                -- C.12.5.9
    ///     GetFlangeWidth(sectionParametersIndependent)                  -- C.12.5.10
    ///     GetFlangeThickness(sectionParametersIndependent)              -- C.12.5.11
    /// The following private methods are defined:
    ///     ComputeSectionModuliSectionBar(height, flangeWidthBottom, flangeWidthTop) -- C.12.6.1
    /// </summary>
    public static class MethodsBar
    {
        #region common methods

        /// <summary>
        /// Compute general section for the bar type, C.12.5.1.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The general section.</returns>
        public static MELVENIX.Sesam.Sections.SectionGeneral ComputeGeneralSection(SectionParametersIndependent spi)
        {
            // A bar needs both a positive height and a positive width here; a bar given only
            // bottom and top flange widths is rejected, although ComputeSectionModuli and
            // GetWebHeight accept that form.
            if (spi != null && spi.Height > 0.0 && spi.Width > 0.0)
            {
                var sectionBar = new SectionBar(spi.Height, spi.Width);
                return sectionBar.GetGeneralSection();
            }
            throw new SesamCoreUlsCapacityModelException("MethodsBar.ComputeGeneralSection -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.Bar.ToString());
        }

        /// <summary>
        /// Compute section moduli for the bar type, C.12.5.6.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The section moduli.</returns>
        public static CommonSectionMethods.SectionModuli ComputeSectionModuli(SectionParametersIndependent spi)
        {
            // Null, zero or negative height always ends in the exception below, whatever the
            // widths are.
            if (spi != null && spi.Height > 0)
            {
                // A positive Width takes precedence: the section is then treated as rectangular
                // and the flange widths are ignored.
                if (spi.Width > 0)
                    return ComputeSectionModuliSectionBar(spi.Height, spi.Width, spi.Width);
                else if (spi.FlangeWidthBottom > 0 && spi.FlangeWidthTop > 0)
                    return ComputeSectionModuliSectionBar(spi.Height, spi.FlangeWidthBottom, spi.FlangeWidthTop);
            }
            throw new SesamCoreUlsCapacityModelException("MethodsBar.ComputeSectionModuli -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.Bar.ToString());
        }

        /// <summary>
        /// Get the web height for the bar type, C.12.5.7.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The web height.</returns>
        public static double GetWebHeight(SectionParametersIndependent spi)
        {
            // The same acceptance rule as ComputeSectionModuli, so the web height is returned only
            // for inputs that the moduli computation also accepts.
            if (spi != null && spi.Height > 0.0 && (spi.Width > 0.0 || (spi.FlangeWidthBottom > 0.0 && spi.FlangeWidthTop > 0.0)))
            {
                return spi.Height;
            }
            throw new SesamCoreUlsCapacityModelException("MethodsBar.GetWebHeight -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.Bar.ToString());
        }

        /// <summary>
        /// Get the web thickness for the bar type, C.12.5.8.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <param name="caller">The caller method (default GetWebThickness).</param>
        /// <returns>The web thickness.</returns>
        public static double GetWebThickness(SectionParametersIndependent spi, string caller = "GetWebThickness")
        {
            if (spi != null && spi.Height > 0.0)
            {
                // For a rectangular bar the whole width is the web; for a tapered bar the mean
                // width is used, e.g. bottom 10 and top 20 give 15.
                if (spi.Width > 0.0)
                    return spi.Width;
                else if (spi.FlangeWidthBottom > 0 && spi.FlangeWidthTop > 0)
                    return 0.5 * (spi.FlangeWidthBottom + spi.FlangeWidthTop);
            }
            // Trim guards against padded caller names so the exception text stays readable.
            throw new SesamCoreUlsCapacityModelException("MethodsBar." + caller.Trim().ToString(CultureInfo.InvariantCulture) + " -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.Bar.ToString());
        }

        /// <summary>
        /// Get the plate outstand for the bar type, C.12.5.9.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The plate outstand.</returns>
        public static double GetPlateOutstand(SectionParametersIndependent spi)
        {
            if (spi != null && spi.Height > 0.0)
            {
                // A bar has no outstand in either form, but invalid input still throws rather than
                // returning zero.
                if (spi.Width > 0.0)
                    return 0.0;
                else if (spi.FlangeWidthBottom > 0 && spi.FlangeWidthTop > 0)
                    return 0.0;
            }
            throw new SesamCoreUlsCapacityModelException("MethodsBar.GetPlateOutstand -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.Bar.ToString());
        }

        /// <summary>
        /// Get the flange width for the bar type, C.12.5.10.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The flange width.</returns>
        public static double GetFlangeWidth(SectionParametersIndependent spi)
        {
            // Returns zero for any input, including null, because a bar carries no flange.
            return 0.0;
        }

        /// <summary>
        /// Get the flange thickness for the bar type, C.12.5.11.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The flange thickness.</returns>
        public static double GetFlangeThickness(SectionParametersIndependent spi)
        {
            return 0.0;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Compute Section moduli, C.12.6.1, and determine symmetry properties and 
        /// check for slender bar or T-section.
        /// </summary>
        /// <param name="height">The height of the section bar, h.</param>
        /// <param name="flangeWidthBottom">The flange width bottom, b_b.</param>
        /// <param name="flangeWidthTop">The flange width top, b_t.</param>
        /// <returns>The section moduli.</returns>
        public static CommonSectionMethods.SectionModuli ComputeSectionModuliSectionBar(double height,
            double flangeWidthBottom, double flangeWidthTop)
        {
            #region local variables
            // Half the difference between top and bottom widths, i.e. the overhang of each side
            // triangle; it is zero for a rectangle and negative when the bottom is wider.
            double eta_tb = (flangeWidthTop - flangeWidthBottom) / 2.0;
            // Centroid height above the base of a trapezoid; for a rectangle (eta_tb = 0) this
            // reduces to height/2, e.g. h = 100 gives 50.
            double y_ET = (height * (flangeWidthBottom + (4 * eta_tb) / 3.0) / (flangeWidthBottom + flangeWidthTop));
            double a = Pow(height, 3);
            // Parallel-axis sum of the rectangular core and the two triangular overhangs about the
            // centroid; for a rectangle it reduces to b*h^3/12.
            double I_T = (flangeWidthBottom * a) / 12.0
                + height * flangeWidthBottom * Pow(height / 2.0 - y_ET, 2)
                + 2.0 * eta_tb * a / 36.0
                + eta_tb * height * Pow(2.0 * height / 3.0 - y_ET, 2);
            // Moment of inertia about the vertical axis, built from the core rectangle plus the
            // triangle terms.
            double I_eta_tb = height * Pow(flangeWidthBottom, 3) / 12.0
                + height * Pow(eta_tb, 3) / 18.0
                + eta_tb * height * Pow(flangeWidthBottom / 2.0 + eta_tb / 3.0, 2);
            // Distance from the centroid to the top fibre; y_ET is the distance to the bottom
            // fibre.
            double z_T = height - y_ET;
            #endregion

            double Section_modulus_z_top = I_T / z_T;
            double Section_modulus_z_bot = I_T / y_ET;
            // The half of the wider flange is used as the extreme lateral fibre, so the lateral
            // modulus is conservative for a tapered bar.
            double Sec_Mod_Y_tf = Max(flangeWidthTop, flangeWidthBottom) / 2.0;
            double Sec_Mod_Y_bf = I_eta_tb / Sec_Mod_Y_tf;
            double z_n = 0.5 * flangeWidthTop;
            double z_nb = 0.5 * flangeWidthBottom;

            // Eccentricities give the top fibre as positive and the bottom fibre as negative,
            // relative to the centroid.
            var eccentricity = new CommonSectionMethods.SectionEccentricity(eccentricityY: 0.0, eccentricityZt: z_T, eccentricityZb: -y_ET);

            bool isSymmetricAboutZ = false;
            // The tolerance scales with the largest dimension, so the symmetry test does not
            // depend on the unit system; a centroid within 1e-6 of mid-height counts as symmetric.
            var diff = Math.Abs(y_ET - 0.5 * height);
            var val = Math.Max(height,Math.Max(flangeWidthBottom, flangeWidthTop));
            if(diff < 1e-06 * val) {isSymmetricAboutZ = true;}
            var symmetry = new CommonSectionMethods.SectionSymmetry(isSymmetricAboutZ: isSymmetricAboutZ, isSymmetricAboutY: true);

            var isSlenderBarOrTSection = CommonSectionMethods.SlenderBarOrTSection.NotSlenderBarOrTSection;
            var simplifiedSectionParameterIndepenent = new SectionParametersIndependent();
            // Only a symmetric bar deeper than three times its top width is reduced to a pure web,
            // e.g. h = 100 and b = 30 qualifies, while b = 40 does not.
            if (symmetry.IsSymmetricAboutY && symmetry.IsSymmetricAboutZ && height > 3 * flangeWidthTop)
            {
                isSlenderBarOrTSection = CommonSectionMethods.SlenderBarOrTSection.SlenderBarSection;
                simplifiedSectionParameterIndepenent.Height = height;
                // In the simplified section the bar width becomes the web thickness, and all
                // flange data are zeroed.
                simplifiedSectionParameterIndepenent.WebThickness = flangeWidthTop;
                simplifiedSectionParameterIndepenent.FlangeWidthTop = 0.0;
                simplifiedSectionParameterIndepenent.FlangeThicknessTop = 0.0;
                simplifiedSectionParameterIndepenent.FlangeWidthBottom = 0.0;
                simplifiedSectionParameterIndepenent.FlangeThicknessBottom = 0.0;
            }
            var simplifiedSection = new CommonSectionMethods.SimplifiedSection(isSlenderBarOrTSection, simplifiedSectionParameterIndepenent);

            return new CommonSectionMethods.SectionModuli(
                    wyL: Section_modulus_z_top,
                    wyR: Section_modulus_z_bot,
                    wzt: Sec_Mod_Y_bf,
                    wzb: Sec_Mod_Y_bf,
                    yL: Sec_Mod_Y_tf, 
                    yR: Sec_Mod_Y_tf,
                    zt: z_T,
                    zb: y_ET,
                    yLt: z_n,
                    yRt: -z_n,
                    yLb: z_nb,
                    yRb: -z_nb,
                    engineeringSectionEccentricity: eccentricity,
                    engineeringSectionSymmetry: symmetry,
                    engineeringSimplifiedSection: simplifiedSection);
        }
        #endregion
    }
}
