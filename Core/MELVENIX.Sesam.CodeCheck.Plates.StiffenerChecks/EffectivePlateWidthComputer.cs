using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks
{
    /// <summary>
    /// Computes the effective plate widths on both sides of a stiffener.
    /// Includes a constant from RP-C201.
    /// </summary>
    public static class EffectivePlateWidthComputer
    {
        /// <summary>
        /// Computes the effective widths of the plates on the left and right hand side of the stiffener.
        ///  
        /// Reference:
        /// MELVENIX-OS-C101, see also RP-C201 (reference in RP-C101). 
        /// </summary>
        /// <param name="sigmaXSd">longitudinal stresses, left and right hand side</param>
        /// <param name="sigmaYSd">transversal stress</param>
        /// <param name="tauXYSd">shear stress</param>
        /// <param name="psd">additional load</param>
        /// <exception cref="NotSupportedException"></exception>
        public static List<EffectiveWidthResultsData> Compute(
            StiffenerCheckModel stiffenerCheckModel,
            double[] sigmaXSd,
            double sigmaYSd, double tauXYSd, double psd)
        {
            // Both methods share the Method 1 formulas here; Method 2 only adds the requirement
            // that the transverse stress be zero.
            if (stiffenerCheckModel.EffectiveWidthMethod == CommonEnums.EffectiveWidthMethod.Method1 ||
                stiffenerCheckModel.EffectiveWidthMethod == CommonEnums.EffectiveWidthMethod.Method2)
            {
                // Any non-zero transverse stress, of either sign, is rejected for Method 2.
                if (stiffenerCheckModel.EffectiveWidthMethod == CommonEnums.EffectiveWidthMethod.Method2 && Math.Abs(sigmaYSd) > 0)
                {
                    throw new NotSupportedException("For effective width method " +
                        stiffenerCheckModel.EffectiveWidthMethod.ToString() +
                        " transversal stresses are required to be zero, sigmaYSd = " + sigmaYSd.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }

                double webThickness = CrossSection.CommonSectionMethods.GetWebThickness(stiffenerCheckModel.SectionType, stiffenerCheckModel.Section);

                // One entry per side: index 0 is left with T1 and S1, index 1 is right with T2 and
                // S2.
                int numStiffenersIncludingPlates = 2;
                List<EffectiveWidthResultsData> effectiveWidthResultsData = new List<EffectiveWidthResultsData>(numStiffenersIncludingPlates);
                // SetCount lets the two entries be written through a span without adding them one
                // by one; sigmaXSd must hold at least two values.
                CollectionsMarshal.SetCount(effectiveWidthResultsData, numStiffenersIncludingPlates);
                Span<EffectiveWidthResultsData> rowSpan = CollectionsMarshal.AsSpan(effectiveWidthResultsData);

                rowSpan[0] = EffectivePlateWidthMethod1(stiffenerCheckModel.CapacityModelId + ", Name = " + stiffenerCheckModel.CapacityModelName,
                    StiffenerCheckModel.StiffenerSideOption.LeftHandSide,
                    stiffenerCheckModel.Material.E, stiffenerCheckModel.Material.fy, stiffenerCheckModel.StiffenerLength,
                    sigmaXSd[0], // longitudinalStress being the maximum stress in the plate perpendicular to utilised stiffener 
                    sigmaYSd, // transversal Stress, the maximum transversal stress in absolute terms from the adjacent plate panels, signed
                    psd, // lateral pressure
                    stiffenerCheckModel.PlateGeometry.T1, // plateThickness
                    stiffenerCheckModel.PlateGeometry.S1, // stiffenerSpacing = plate spacing measured along the composite plate
                    webThickness);
                rowSpan[1] = EffectivePlateWidthMethod1(stiffenerCheckModel.CapacityModelId + ", Name = " + stiffenerCheckModel.CapacityModelName,
                    StiffenerCheckModel.StiffenerSideOption.RightHandSide,
                    stiffenerCheckModel.Material.E, stiffenerCheckModel.Material.fy, stiffenerCheckModel.StiffenerLength,
                    sigmaXSd[1], // longitudinalStress being the maximum stress in the plate perpendicular to utilised stiffener 
                    sigmaYSd, // transversal Stress, the maximum transversal stress in absolute terms from the adjacent plate panels, signed
                    psd, // lateral pressure
                    stiffenerCheckModel.PlateGeometry.T2, // plateThickness
                    stiffenerCheckModel.PlateGeometry.S2, // stiffenerSpacing = plate spacing measured along the composite plate
                    webThickness);
                return effectiveWidthResultsData;
            }
            throw new NotSupportedException("Effective width method " +
                stiffenerCheckModel.EffectiveWidthMethod.ToString() + " is not supported. Only Method 1 and Method 2 are implemented.");
        }

        /// <summary>
        /// Effective plate width computation method 1. 
        /// The method includes the combined buckling strength of the adjacent attached plates.
        /// </summary>
        private static EffectiveWidthResultsData EffectivePlateWidthMethod1(string capacityModelId,
            StiffenerCheckModel.StiffenerSideOption stiffenerSide,
            double E, double fy, double stiffenerLength, double sigmaXSd,
            double sigmaYSd, double psd,
            double plateThickness, double stiffenerSpacing, double webThickness)
        {
            // Compute lambda_p
            double lambdaP = stiffenerSpacing / plateThickness;
            // Plate slenderness: (s/t) * 0.525 * sqrt(fy/E). Example: s 800, t 16, fy 355, E
            // 210000 gives 50 * 0.525 * 0.0411 = 1.08.
            double tau = 0.525 * lambdaP * Math.Sqrt(fy / E);

            double cxs = 1;
            // At or below 0.673 the plate is fully effective; above it the factor is (tau -
            // 0.22)/tau^2, for example 1.08 gives 0.737.
            if (tau > 0.673)
            {
                cxs = (tau - 0.22) / Math.Pow(tau, 2);
            }
            double cps;
            double cCheck;
            double se;
            if (sigmaYSd > 0)
            {
                double lambdaPCVariable = 0;
                // Above a slenderness of 120 the interaction term gets no weight.
                if (lambdaP <= 120)
                {
                    lambdaPCVariable = 1 - stiffenerSpacing / (120 * plateThickness);
                }
                // Method 1 is allways called with a side option, i.e. stiffenerSide => EffectivePlateWidthMethod1 and Upper/Lower,
                // therefore there is no option to pass 'Both' but internally LeftHandSide and RightHandSide is called in EffectivePlateWidthMethod1. 
                // Hence, StiffenerSideOption.LeftHandSide => Upper == Psx1+
                double psPlus = StiffenerStresses.PlateResistanceForEffectivePlateWidthSeOne(E, fy, stiffenerLength, psd,
                    plateThickness, stiffenerSpacing);
                // The stress ratio squared is subtracted and the product of sigmaX and sigmaY,
                // weighted by the slenderness factor, is added.
                cCheck = -Math.Pow(sigmaYSd / psPlus, 2) + lambdaPCVariable * (sigmaXSd * sigmaYSd) / (cxs * fy * psPlus);
                if (cCheck < -1)
                {
                    // The value is limited to -1 so that the square root is never of a negative
                    // number; in that case cps becomes 0.
                    cCheck = -1;
                }
                cps = Math.Sqrt(1 + cCheck);
            }
            else if (sigmaYSd < 0)
            {
                // For compressive transverse stress, cps = 0.5(sqrt(4 - 3(sY/fy)^2) + sY/fy), with
                // the root argument clamped at zero.
                double check = 4 - 3 * Math.Pow(sigmaYSd / fy, 2);
                if (check < 0)
                {
                    check = 0;
                }
                cps = 0.5 * (Math.Sqrt(check) + sigmaYSd / fy);
                if (cps > 1)
                {
                    // Capped at 1 so the effective width is never larger than the spacing.
                    cps = 1;
                }
            }
            else
            {
                cps = 1;
            }
            // The effective width is the spacing scaled by both reduction factors; the last result
            // value is 0 because Method 1 has no shear factor.
            se = stiffenerSpacing * cps * cxs;
            return new EffectiveWidthResultsData(stiffenerSide, cxs, cps, se, 0);
        }

        /// <summary>
        /// Effective plate width computation method 2. 
        /// The method does not include the combined buckling strength of the adjacent attached plates.
        /// </summary>
        private static EffectiveWidthResultsData EffectivePlateWidthMethod2(string capacityModelId,
            StiffenerCheckModel.StiffenerSideOption stiffenerSide,
            double E, double fy,
            double sigmaXSd, double tauXYSd,
            double plateThickness, double stiffenerSpacing, double stiffenerLength)
        {
            // Any |sigmaXSd| larger than fy makes this negative, and an exception is thrown.
            double cxs = 1 - Math.Pow(sigmaXSd / fy, 2);
            if (cxs < 0)
            {
                throw new Exception("EffectivePlateWidthComputer.EffectivePlateWidthMethod2 - negative square root argument when computing C_xG = " +
                    cxs.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            double cxG = Math.Sqrt(cxs);

            double lambdaP = stiffenerSpacing / plateThickness;
            double tauG = 0.525 * lambdaP * Math.Sqrt(fy / E);
            double cys;
            if (tauG > 0.673)
            {
                cys = (tauG - 0.22) / Math.Pow(tauG, 2);
            }
            else
            {
                cys = 1;
            }

            double cTau = CTauG(fy, tauXYSd);
            // Product of the longitudinal, slenderness and shear factors times the spacing; each
            // factor is at most 1.
            double se = cxG * cys * cTau * stiffenerSpacing;

            return new EffectiveWidthResultsData(stiffenerSide, cxG, cys, se, cTau);
        }

        private static double CTauG(double fy, double tauXYSd)
        {
            // Shear enters as 3(tau/fy)^2, so tau above fy/sqrt(3) throws.
            double cTauG = 1 - 3 * Math.Pow(tauXYSd / fy, 2);
            if (cTauG < 0)
            {
                throw new Exception("EffectivePlateWidthComputer.EffectivePlateWidthMethod2.CTauG - negative square root argument when computing C_TauG = " +
                    cTauG.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            return Math.Sqrt(cTauG);
        }
    }

    /// <summary>
    /// Per-side result: reduction factors, the effective width, and a shear factor that is 0 when
    /// shear was not taken into account.
    /// </summary>
    public struct EffectiveWidthResultsData
    {
        private readonly double cxs;
        private readonly double cys;
        private double se;
        private readonly double cTau;
        private readonly StiffenerCheckModel.StiffenerSideOption stiffenerSide;
        public EffectiveWidthResultsData(StiffenerCheckModel.StiffenerSideOption stiffenerSide,
            double cxs, double cys, double se, double ctau = 0)
        {
            this.cxs = cxs;
            this.cys = cys;
            this.se = se;
            this.cTau = ctau;
            this.stiffenerSide = stiffenerSide;
        }

        /// <summary> Reduction factor due to longitudinal stress. </summary>
        public readonly double Cxs { get { return cxs; } }
        /// <summary> Reduction factor due to transverse stress. </summary>
        public readonly double Cys { get { return cys; } }
        /// <summary> Effective plate width. </summary>
        public double Se { readonly get { return se; } set { se = value; } }
        /// <summary>
        /// CTau is 0 for Method 1 results, so it must not be used as a multiplier for them.
        /// </summary>
        public readonly double CTau { get { return cTau; } }
        public readonly StiffenerCheckModel.StiffenerSideOption StiffenerSide { get { return stiffenerSide; } }
    }
}
