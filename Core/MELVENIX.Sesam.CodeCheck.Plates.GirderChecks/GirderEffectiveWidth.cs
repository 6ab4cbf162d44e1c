/*
 * Computes the girder effective width Le from the model and loads, with the constructor choosing
 * Method1 or Method2 by EffectiveWidthMethod. Both methods build cross-section properties with
 * half the girder spacing on each side, mainly to get the flange thickness for a slenderness-based
 * reduction. Each method then multiplies a longitudinal stress factor, a second factor and the
 * shared CTauG factor by GirderSpacing. Every square root is guarded, and a negative argument
 * raises an Exception naming the factor and the value.
 */
using System;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks
{
  public class GirderEffectiveWidth
  {
    public const string Reference = ", seeMELVENIX-RP-C201, Section 7.10 Effective widths of girders";

    public GirderEffectiveWidth(EvaluationContext<GirderCheckModel, GirderLoads> c)
    {
      this.Le = c.Model.EffectiveWidthMethod == CommonEnums.EffectiveWidthMethod.Method1
        ? Method1(c)
        : Method2(c);
    }

    public double Le { get; }

    /// <summary>
    /// Result is cxGf * cyG * cTauG * GirderSpacing, where cxGf depends on SigmaXXSd relative to
    /// the reduced strength fCG.
    /// </summary>
    public static double Method1(EvaluationContext<GirderCheckModel, GirderLoads> c)
    {
      IndependentCrossSectionParameters csPar = CrossSectionCalculations
            .IndependentCrossSectionPropertiesCalculationsFromJsonRepresentationOld(
              c.Model.GirderSection,
              c.Model.GeneralSection,
              c.Model.GirderSectionType,
              c.Model.PlateThickness,
              c.Model.PlateThickness,
              c.Model.GirderSpacing * 0.5,
              c.Model.GirderSpacing * 0.5);


      double kGp = 0.525;
      // Slenderness from StiffenerSpacing over the section's flange thickness, scaled by
      // sqrt(fy/E).
      double lambdaG = kGp * (c.Model.StiffenerSpacing / csPar.FlangeThickness) * Math.Sqrt(c.Model.Material.fy / c.Model.Material.E);

      // Example: lambdaG = 1.0 gives cxG = (1.0 - 0.22) / 1.0 = 0.78; at or below 0.673 cxG stays
      // 1.0.
      double cxG = 1.0;
      if (lambdaG > 0.673)
        cxG = (lambdaG - 0.22) / Math.Pow(lambdaG, 2.0);

      double fCG = cxG * c.Model.Material.fy;

      double cxGTemp = 1.0;
      // cxGTemp is fixed at 1.0, so this is 1 - (SigmaXXSd/fCG)^2; e.g. SigmaXXSd = 300 with fCG =
      // 250 gives 1 - 1.44 = -0.44 and throws.
      double toSqrt = cxGTemp - Math.Pow(c.Loads.SigmaXXSd / fCG, 2.0);
      if (toSqrt < 0.0)
        throw new Exception($"{nameof(GirderEffectiveWidth)}.{nameof(Method1)} - negative square root " +
                            $"argument when computing C_xG = {toSqrt.ToString(System.Globalization.CultureInfo.InvariantCulture)}");

      double cxGf = Math.Sqrt(toSqrt);

      double cyG;
      // Transverse compression, alone or with tension, uses the span-to-spacing formula; any other
      // stress state goes to Method1Cyg, which receives cxG and not cxGf.
      if (c.Loads.GirderStressStateInTransverseDirection == GirderStressState.CompressionAndTension ||
          c.Loads.GirderStressStateInTransverseDirection == GirderStressState.Compression)
      {
        double csyC1 = 4.0;
        double csyC2 = 3.0;

        // Needs GirderSpan/GirderSpacing at most sqrt(4/3); e.g. ratio 0.5 gives 4 - 0.75 = 3.25
        // and cyG = 0.5 / 1.803 ≈ 0.277.
        double toSqrt2 = csyC1 - csyC2 * Math.Pow(c.Model.GirderSpan / c.Model.GirderSpacing, 2.0);
        if (toSqrt2 < 0.0)
          throw new Exception($"{nameof(GirderEffectiveWidth)}.{nameof(Method1)} - negative square root " +
                              $"argument when computing C_yG = { toSqrt2.ToString(System.Globalization.CultureInfo.InvariantCulture)}");
        cyG = c.Model.GirderSpan / (c.Model.GirderSpacing * Math.Sqrt(toSqrt2));
        // Capped at 1.0 so this factor can only reduce the width.
        cyG = Math.Min(1.0, cyG);
      }
      else
      {
        cyG = Method1Cyg(cxG, c);
      }

      double cTauG = CTauG(c);

      double effectiveLengthOfGirder = cxGf * cyG * cTauG * c.Model.GirderSpacing;
      return effectiveLengthOfGirder;
    }

    /// <summary>
    /// Same shape as Method1, but cxGf uses fy directly, slenderness uses GirderSpacing, and the
    /// slenderness reduction cxG takes the place of the transverse factor; no transverse stress is
    /// read.
    /// </summary>
    public static double Method2(EvaluationContext<GirderCheckModel, GirderLoads> c)
    {
      // Throws once the magnitude of SigmaXXSd exceeds fy.
      double toSqrt = 1.0 - Math.Pow(c.Loads.SigmaXXSd / c.Model.Material.fy, 2.0);
      if (toSqrt < 0.0)
        throw new Exception($"{nameof(GirderEffectiveWidth)}.{nameof(Method2)} - negative square root " +
                            $"argument when computing C_xG = { toSqrt.ToString(System.Globalization.CultureInfo.InvariantCulture)}");

      double cxGf = Math.Sqrt(toSqrt);

      IndependentCrossSectionParameters crossSectionParameters = CrossSectionCalculations
            .IndependentCrossSectionPropertiesCalculationsFromJsonRepresentationOld(
              c.Model.GirderSection,
              c.Model.GeneralSection,
              c.Model.GirderSectionType,
              c.Model.PlateThickness,
              c.Model.PlateThickness,
              c.Model.GirderSpacing * 0.5,
              c.Model.GirderSpacing * 0.5);

      double lambdaG;
      lambdaG =  0.525
                * (c.Model.GirderSpacing / crossSectionParameters.FlangeThickness)
                * Math.Sqrt(c.Model.Material.fy / c.Model.Material.E);

      double cxG;
      if (lambdaG > 0.673)
        cxG = (lambdaG - 0.22) / Math.Pow(lambdaG, 2.0);
      else
        cxG = 1.0;

      // Example: cxGf = 0.8, cxG = 1.0, CTauG = 0.5 and GirderSpacing = 3000 give Le = 1200.
      double effectiveLengthOfGirder = cxGf * cxG * CTauG(c) * c.Model.GirderSpacing;
      return effectiveLengthOfGirder;
    }

    /// <summary>
    /// Rebuilds the same cross section only to read FlangeThickness for the plate ratio cpF.
    /// </summary>
    private static double Method1Cyg(double cxs, EvaluationContext<GirderCheckModel, GirderLoads> c)
    {
      IndependentCrossSectionParameters csPar = CrossSectionCalculations
            .IndependentCrossSectionPropertiesCalculationsFromJsonRepresentationOld(
              c.Model.GirderSection,
              c.Model.GeneralSection,
              c.Model.GirderSectionType,
              c.Model.PlateThickness,
              c.Model.PlateThickness,
              c.Model.GirderSpacing * 0.5,
              c.Model.GirderSpacing * 0.5);

      double cpF = c.Model.StiffenerSpacing / csPar.FlangeThickness;
      double cyG = 0.0;

      // Example: cpF = 60 gives 1 - 0.5 = 0.5, cpF = 120 gives 0, and above 120 the coefficient
      // stays 0, dropping the interaction term below.
      if (cpF <= 120.0)
        cyG = 1.0 - cpF / 120.0;

      // 1 - (SigmaYYSd/SigmaYYR)^2 plus an interaction term that adds to the argument when
      // SigmaXXSd and SigmaYYSd share a sign, with cxs, fy and SigmaYYR positive.
      double toSqrt = 1.0 - Math.Pow(c.Loads.SigmaYYSd / c.Loads.SigmaYYR, 2.0) + cyG * (c.Loads.SigmaXXSd * c.Loads.SigmaYYSd / (cxs * c.Model.Material.fy * c.Loads.SigmaYYR));
      if (toSqrt < 0.0)
        throw new Exception($"{nameof(GirderEffectiveWidth)}.{nameof(Method1)}.{nameof(Method1Cyg)} - negative square root " +
                            $"argument when computing C_yG = { toSqrt.ToString(System.Globalization.CultureInfo.InvariantCulture)}");

      double cyGf = Math.Sqrt(toSqrt);
      
      return cyGf;
    }

    /// <summary>
    /// Shared by both methods: sqrt(1 - 3(TauXYSd/fy)^2), which throws once the magnitude of
    /// TauXYSd exceeds fy/sqrt(3); e.g. TauXYSd = 0.5 fy gives sqrt(0.25) = 0.5.
    /// </summary>
    private static double CTauG(EvaluationContext<GirderCheckModel, GirderLoads> c)
    {
      double toSqrt = 1.0 - 3.0 * Math.Pow(c.Loads.TauXYSd / c.Model.Material.fy, 2.0);
      if (toSqrt < 0.0)
        throw new Exception($"{nameof(GirderEffectiveWidth)}.{nameof(Method1)}/{nameof(Method2)}.{nameof(CTauG)} - negative square root " +
                            $"argument when computing C_TauG = { toSqrt.ToString(System.Globalization.CultureInfo.InvariantCulture)}");

      double cTauG = Math.Sqrt(toSqrt);
      
      return cTauG;
    }
  }
}
