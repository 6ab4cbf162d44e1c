/*
 * Interaction check for an unstiffened plate under varying longitudinal and transverse stress plus
 * shear, applied for the combined in-plane varying load type when b/t exceeds 5.4 × Epsilon. It
 * calls Check on the longitudinal and transverse varying criteria directly, without their
 * Conditions, and takes the Value and Limit of each result. It then combines the two stress ratios
 * and a shear ratio into one usage factor.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using System;

namespace MELVENIX.Sesam.CodeCheck.Plates.UnstiffenedPlate.Criteria;

public class UnstiffenedVaryingLongitudinalTransverseWithShearCriterion : CriterionDefinition<UnstiffenedPlateModel, LoadsUnstiffenedPlate>
{
    private readonly UnstiffenedVaryingLongitudinalCompressionCriterion varyingLongitudinalCompressionCriterion;
    private readonly UnstiffenedVaryingTransverseCompressionCriterion varyingTransverseCompressionCriterion;

    public UnstiffenedVaryingLongitudinalTransverseWithShearCriterion()
    {
        this.Reference = "RP-C201, Section 4.9";
        this.Description = "Buckling of un-stiffened plates with longitudinal and transverse varying stress and with shear stress";

        // Both sub-criteria are obtained once here and reused by every Check call. Their results
        // feed the interaction sum, so changes to their outputs change this criterion too.
        this.varyingLongitudinalCompressionCriterion = this.Use<UnstiffenedVaryingLongitudinalCompressionCriterion>();
        this.varyingTransverseCompressionCriterion = this.Use<UnstiffenedVaryingTransverseCompressionCriterion>();
    }

    public override bool Condition(EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate> c)
           => UnstiffenedPlateCheck.LoadType(c) == LoadTypeEnum.CombinedInplaneVarying
           && UnstiffenedPlateCheck.WidthThicknessRatio(c) > 5.4 * UnstiffenedPlateCheck.Epsilon(c);

    public override CriterionResult Check(EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate> c)
    {
        double epsilon = UnstiffenedPlateCheck.Epsilon(c);
        var mat = c.Model.Material;
        double b_t = c.Model.WidthThicknessRatio;
        double fy = mat.fy;

        var model = c.Model;
        double t = model.Thickness;
        double l = model.PlateLength;
        double s = model.PlateWidth;

        var load = c.Loads;
        double sigmaX1Sd = load.SigmaX1Sd;
        double sigmaX2Sd = load.SigmaX2Sd;
        double sigmaY1Sd = load.SigmaY1Sd;
        double sigmaY2Sd = load.SigmaY2Sd;
        double E = mat.E;
        double gammaM = mat.GammaM;
        double psd = load.Psd;
        double tauSd = load.TauSd;

        double a = Math.Min(0.5 * s, 0.25 * l);

        // reducedSigma1 begin
        var longitudinalCompCriterion = varyingLongitudinalCompressionCriterion.Check(c);
        double reducesSigma1 = longitudinalCompCriterion.Value;
        double sigma1Max = longitudinalCompCriterion.Limit;
        double sigma1Rd = reducesSigma1;
        // reducedSigma1 end

        // reducedSigma2 begin
        var transverseComp = varyingTransverseCompressionCriterion.Check(c);
        double reducedSigma2 = transverseComp.Value;
        double sigma2Max = transverseComp.Limit;
        double sigma2Rd = reducedSigma2;
        // reducedSigma2 end

        double tauRD = UnstiffenedPlateCheck.ShearResistancePositiveTransverseStress(c);
        if (sigma2Rd <= 0.0)
        {
            tauRD = UnstiffenedPlateCheck.TauRd(c);
        }

        // psy weights the cross term. It is 1 − b/t / 120 for b/t up to 120 (0.5 at b/t = 60), 0
        // above 120, and 1 whenever both stress values are negative.
        double psy = 0.0;

        if (b_t <= 120.0)
        {
            psy = 1.0 - b_t / 120.0;
        }

        if (sigma1Rd < 0.0 && sigma2Rd < 0.0)
        {
            psy = 1.0;
        }

        double tauSd1 = tauSd;        
        // Example with stress ratios 0.5 and 0.4, psy = 0.5 and shear ratio 0.3: 0.25 + 0.16 − 0.5
        // × 0.2 + 0.09 = 0.40.
        double utilizationFactor = Math.Pow((sigma1Rd / sigma1Max), 2.0) + Math.Pow((sigma2Rd / sigma2Max), 2) - psy * (sigma1Rd / sigma1Max) * (sigma2Rd / sigma2Max) + Math.Pow((tauSd1 / tauRD), 2);

        return this.UsageFactor(utilizationFactor);
    }
}
