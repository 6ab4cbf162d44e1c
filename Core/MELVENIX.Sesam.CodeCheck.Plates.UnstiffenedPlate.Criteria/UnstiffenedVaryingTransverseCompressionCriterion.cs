/*
 * Buckling check for an unstiffened plate whose transverse stress varies from SigmaY1Sd to
 * SigmaY2Sd along the length, applied for that load type when b/t exceeds 5.4 × Epsilon. Check
 * reduces the two end stresses to one design stress. It compares that stress with the Limit
 * reported by the uniform transverse compression criterion.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using System;

namespace MELVENIX.Sesam.CodeCheck.Plates.UnstiffenedPlate.Criteria;

public class UnstiffenedVaryingTransverseCompressionCriterion : CriterionDefinition<UnstiffenedPlateModel, LoadsUnstiffenedPlate>
{
    /// <summary>
    /// Tolerance for deciding whether the higher end stress is SigmaY1Sd.
    /// </summary>
    private const double Eps = 1e-06;
    private readonly UnstiffenedUniformTransverseCompressionCriterion unstiffenedUniformTransverseCompressionCriterion;

    public UnstiffenedVaryingTransverseCompressionCriterion()
    {
        this.Reference = "RP-C201, Section 4.8";
        this.Description = "Buckling of un-stiffened plates with varying transverse stress";

        this.unstiffenedUniformTransverseCompressionCriterion = this.Use<UnstiffenedUniformTransverseCompressionCriterion>();
    }

    public override bool Condition(EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate> c)
        => UnstiffenedPlateCheck.LoadType(c) == LoadTypeEnum.LinearVarTransverseComp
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

        // With s = 1000 and l = 3000, a = min(500, 750) = 500.
        double a = Math.Min(0.5 * s, 0.25 * l);

        var sigma1 = sigmaY1Sd;
        var sigma2 = sigmaY2Sd;
        var sigmaSd = sigma2;

        // When both end stresses are negative, the one nearer zero is used as is.
        if (sigma1 < 0.0 && sigma2 < 0.0)
        {
            sigmaSd = Math.Max(sigma1, sigma2);
        }
        else
        {
            var deltaSigma = sigma2 - sigma1;
            var high = Math.Max(sigma1, sigma2);
            var k = 0.0;
            if (Math.Abs(high - sigma1) < Eps)
            {
                k = a;
            }
            else
            {
                k = l - a;
            }
            // Interpolates at k from the SigmaY1Sd end, which is always distance a from the higher
            // end. With a = 500, l = 3000, sigma1 = 100 and sigma2 = 40 this gives 100 − 60 × 500
            // / 3000 = 90.
            sigmaSd = deltaSigma / l * k + sigma1;
            // The design stress is floored at 75 % of the higher end stress. For example, sigma1 =
            // 100 and sigma2 = −200 interpolate to 50, which is raised to 75.
            if (sigmaSd < 0.75 * high)
            {
                sigmaSd = 0.75 * high;
            }
        }

        double maxStress = unstiffenedUniformTransverseCompressionCriterion.Check(c).Limit;
        
        return this.ValueLimit(sigmaSd, maxStress);
    }
}
