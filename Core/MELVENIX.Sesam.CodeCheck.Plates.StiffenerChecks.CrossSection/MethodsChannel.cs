using System;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.Sections;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.Core;
using static System.Math;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection
{
    /// <summary>
    /// The following common and public methods are defined for the channel section class:
    ///     ComputeGeneralSection(sectionParametersIndependent)           -- C.12.14.1
    ///     ComputeSectionModuli(sectionParametersIndependent)            -- C.12.14.8
    ///     GetWebHeight(sectionParametersIndepenent)                     -- C.12.14.9
    ///     GetWebThickness(sectionParametersIndepenent)                  -- C.12.14.10
    ///     GetPlateOutstand(sectionParametersIndepenent)                 -- C.12.14.11
    ///     GetFlangeWidth(sectionParametersIndepenent)                   -- C.12.14.12
    ///     GetFlangeThickness(sectionParametersIndepenent)               -- C.12.14.13
    /// The following private methods are defined:
    ///     CheckSectionChannelInput(sectionParametersIndependent)        -- C.12.2 (check input)
    ///     ComputeSectionModuliSectionChannel(height, webThickness, flangeWidth, flangeThickness, filletRadius, webOrientation) -- C.12.13.1
    /// </summary>
    public class MethodsChannel
    {
        #region common methods
        /// <summary>
        /// Compute general section for the channel type, C.12.14.1.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The general section.</returns>
        public static SectionGeneral ComputeGeneralSection(SectionParametersIndependent spi)
        {
            // WebOrientation must be toes or heels; any other value is rejected even when all
            // dimensions are positive.
            if (CheckSectionChannelInput(spi))
            {
                var sectionChannel = new SectionChannel(spi.Height, spi.FlangeWidth, spi.WebThickness, spi.FlangeThickness, 
                    CommonSectionMethods.GetFilletRadius(spi), spi.WebOrientation);
                return sectionChannel.GetGeneralSection();
            }
            throw new SesamCoreUlsCapacityModelException("MethodsChannel.ComputeGeneralSection -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.Channel.ToString());
        }

        /// <summary>
        /// Compute section moduli for the channel type, C.12.14.8.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The section moduli.</returns>
        public static CommonSectionMethods.SectionModuli ComputeSectionModuli(SectionParametersIndependent spi)
        {
            if (CheckSectionChannelInput(spi))
            {
                return ComputeSectionModuliSectionChannel(height: spi.Height, webThickness: spi.WebThickness, 
                    flangeWidth: spi.FlangeWidth, flangeThickness: spi.FlangeThickness, 
                    filletRadius: CommonSectionMethods.GetFilletRadius(spi), webOrientation: spi.WebOrientation);
            }
            throw new SesamCoreUlsCapacityModelException("MethodsChannel.ComputeSectionModuli -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.Channel.ToString());
        }

        /// <summary>
        /// Get the web height for the channel type, C.12.14.9.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The web height.</returns>
        public static double GetWebHeight(SectionParametersIndependent spi)
        {
            if (CheckSectionChannelInput(spi))
            {
                // The flanges are equal, so the clear web height is the height less two flange
                // thicknesses.
                return spi.Height - 2 * spi.FlangeThickness;
            }
            throw new SesamCoreUlsCapacityModelException("MethodsChannel.GetWebHeight -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.Channel.ToString());
        }

        /// <summary>
        /// Get the web thickness for the channel type, C.12.14.10.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The web thickness.</returns>
        public static double GetWebThickness(SectionParametersIndependent spi)
        {
            if (CheckSectionChannelInput(spi))
            {
                return spi.WebThickness;
            }
            throw new SesamCoreUlsCapacityModelException("MethodsChannel.GetWebThickness -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.Channel.ToString());
        }

        /// <summary>
        /// Get the plate outstand for the channel type, C.12.14.11.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The plate outstand.</returns>
        public static double GetPlateOutstand(SectionParametersIndependent spi)
        {
            if (CheckSectionChannelInput(spi))
            {
                // The outstand is clamped at zero, so a flange narrower than the web never yields
                // a negative value.
                return Max(0.0, spi.FlangeWidth - spi.WebThickness);
            }
            throw new SesamCoreUlsCapacityModelException("MethodsChannel.GetPlateOutstand -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.Channel.ToString());
        }

        /// <summary>
        /// Get the flange width for the channel type, C.12.14.12.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The flange width.</returns>
        public static double GetFlangeWidth(SectionParametersIndependent spi)
        {
            if (CheckSectionChannelInput(spi))
            {
                return spi.FlangeWidth;
            }
            throw new SesamCoreUlsCapacityModelException("MethodsChannel.GetFlangeWidth -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.Channel.ToString());
        }

        /// <summary>
        /// Get the flange thickness for the channel type, C.12.14.13.
        /// </summary>
        /// <param name="spi">The independent section parameters.</param>
        /// <returns>The flange thickness.</returns>
        public static double GetFlangeThickness(SectionParametersIndependent spi)
        {
            if (CheckSectionChannelInput(spi))
            {
                return spi.FlangeThickness;
            }
            throw new SesamCoreUlsCapacityModelException("MethodsChannel.GetFlangeThickness -- " +
                "Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.Channel.ToString());
        }
        #endregion

        #region private methods
        /// <summary>
        /// Check that the independent parameters for a Channel section are OK.
        /// </summary>
        /// <param name="spi"></param>
        /// <returns>True if OK, false if not.</returns>
        private static bool CheckSectionChannelInput(SectionParametersIndependent spi)
        {
            if (spi != null && spi.Height > 0.0 && spi.WebThickness > 0.0 && spi.FlangeWidth > 0.0
                && spi.FlangeThickness > 0.0
                && (spi.WebOrientation == WebOrientation.Positive || spi.WebOrientation == WebOrientation.Negative))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Compute section moduli together with symmetry properties for the channel section
        /// and determine whether the section is a slender bar or a T-section.
        /// C.12.13.1
        /// </summary>
        /// <param name="height"></param>
        /// <param name="webThickness"></param>
        /// <param name="flangeWidth"></param>
        /// <param name="flangeThickness"></param>
        /// <param name="filletRadius"></param>
        /// <param name="webOrientation"></param>
        /// <returns></returns>
        public static CommonSectionMethods.SectionModuli ComputeSectionModuliSectionChannel(double height, double webThickness, double flangeWidth, 
            double flangeThickness, double filletRadius, WebOrientation webOrientation)
        {
            #region compute local section centroid and section moments of inertia
            // Note: z-axis is placed at the web mid-thickness, and positive orientation is upwards.

            double hw = height - 2 * flangeThickness;
            // Combined fillet area for two fillets, twice the single-fillet factor used for the
            // boxed girder.
            double _I_s1 = 0.42920367320510344 * Pow(filletRadius, 2);
            double A = 2 * flangeWidth * flangeThickness + hw * webThickness + _I_s1;
            // Lateral centroid from the web outer face, area-weighted over the flanges, the web
            // and the fillets.
            double y_c = (2 * flangeWidth * flangeThickness * 0.5 * flangeWidth + hw * webThickness * 0.5 * webThickness + _I_s1 * (webThickness + 0.224 * filletRadius)) / A;

            // Bending inertia about the horizontal axis; the flange arm is the distance between
            // flange mid-planes divided by two, and each fillet carries half of _I_s1.
            double I_z_e = webThickness * Pow(hw, 3) / 12.0
                + 2 * (flangeWidth * Pow(flangeThickness, 3) / 12.0 +  flangeWidth * flangeThickness * Pow((hw + flangeThickness) / 2.0, 2))
                + 2 * (0.5 * _I_s1) * Pow(0.5 * hw - 0.224 * filletRadius, 2);

            double I_y_e = 2 * (flangeThickness * Pow(flangeWidth, 3) / 12.0 + flangeThickness * flangeWidth * Pow(flangeWidth / 2.0 - y_c, 2))
                + hw * Pow(webThickness, 3) / 12.0 + hw * webThickness * Pow(y_c - webThickness / 2.0, 2);

            // The fillet lever arm is taken as an absolute value, so its sign does not depend on
            // which side of the centroid the fillets lie.
            var _R = y_c - webThickness - 0.224 * filletRadius;
            if (y_c < webThickness + 0.224 * filletRadius)
                _R = webThickness + 0.224 * filletRadius - y_c;
            double I_s_y = I_y_e + 2 * (0.5 * _I_s1) * Pow(_R, 2);
            #endregion

            double r_y = height / 2.0;
            // Both values are I_z_e divided by half the height; the channel is symmetric about
            // mid-height.
            double W_pl_z = I_z_e / r_y;
            double W_pl_y = I_z_e / r_y;

            double y = flangeWidth - y_c;
            double z = y_c;
            // For toes orientation the two lateral extreme distances are swapped, so the sign
            // convention follows the flange tip side.
            if (webOrientation == WebOrientation.Positive)
            {
                var _temp = z;
                z = y;
                y = _temp;
            }

            double unsymmetry_y = y;
            double unsymmetry_z = -z;

            // The lateral moduli divide the same inertia by the distances to the two opposite
            // extreme fibres.
            double W_el_z = I_s_y / y;
            double W_el_y = I_s_y / z;

            double z_n = y_c;
            // For heels orientation the web-side offset is negated so the eccentricity points to
            // the opposite side.
            if (webOrientation == WebOrientation.Negative)
                z_n = -z_n;
            // The offset is measured from the web mid-plane instead of the outer face, so half the
            // web thickness is taken off in the direction of its sign.
            if (z_n >= 0)
                z_n -= 0.5 * webThickness;
            else
                z_n += 0.5 * webThickness;

            var eccentricity = new CommonSectionMethods.SectionEccentricity(eccentricityY: z_n, eccentricityZt: r_y, eccentricityZb: -r_y);

            bool isSymmetricAboutZ = false;
            // Lateral symmetry holds only when the centroid coincides with the web mid-plane, i.e.
            // in effect when the flanges add no lateral offset.
            var diff = Math.Abs(y_c - 0.5 * webThickness);
            var val = Math.Max(height, flangeWidth);
            if (diff < 1e-06 * val) { isSymmetricAboutZ = true; }
            // The channel is always symmetric about mid-height; the computed flag is passed as the
            // lateral symmetry.
            var symmetry = new CommonSectionMethods.SectionSymmetry(isSymmetricAboutZ: isSymmetricAboutZ, isSymmetricAboutY: true);

            var isSlenderBarOrTSection = CommonSectionMethods.SlenderBarOrTSection.NotSlenderBarOrTSection;
            var simplifiedSectionParameterIndepenent = new SectionParametersIndependent();
            // A channel whose flanges are no wider than the web is reduced to a pure web of the
            // given height and thickness.
            if (symmetry.IsSymmetricAboutY && symmetry.IsSymmetricAboutZ && flangeWidth <= webThickness)
            {
                isSlenderBarOrTSection = CommonSectionMethods.SlenderBarOrTSection.SlenderBarSection;
                simplifiedSectionParameterIndepenent.Height = height;
                simplifiedSectionParameterIndepenent.WebThickness = webThickness;
                simplifiedSectionParameterIndepenent.FlangeWidthTop = 0.0;
                simplifiedSectionParameterIndepenent.FlangeThicknessTop = 0.0;
                simplifiedSectionParameterIndepenent.FlangeWidthBottom = 0.0;
                simplifiedSectionParameterIndepenent.FlangeThicknessBottom = 0.0;
            }
            var simplifiedSection = new CommonSectionMethods.SimplifiedSection(isSlenderBarOrTSection, simplifiedSectionParameterIndepenent);

            return new CommonSectionMethods.SectionModuli(
                    wyL: W_pl_z,
                    wyR: W_pl_y,
                    wzt: W_el_z,
                    wzb: W_el_y,
                    yL: y, 
                    yR: z,
                    zt: r_y,
                    zb: r_y,
                    yLt: unsymmetry_y,
                    yRt: unsymmetry_z,
                    yLb: unsymmetry_y,
                    yRb: unsymmetry_z,
                    engineeringSectionEccentricity: eccentricity,
                    engineeringSectionSymmetry: symmetry,
                    engineeringSimplifiedSection: simplifiedSection);
        }
        #endregion
    }
}
