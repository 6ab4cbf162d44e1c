/*
 * Buckling check for an unstiffened plate under linearly varying longitudinal stress, applied only
 * for that load type when b/t exceeds 42 × Epsilon. Check builds a buckling factor kSigma from the
 * ratio of the two end stresses. It turns kSigma into a slenderness and a reduction factor, then
 * compares the larger stress with the reduced strength fy / gammaM.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using System;

namespace MELVENIX.Sesam.CodeCheck.Plates.UnstiffenedPlate.Criteria;

public class UnstiffenedVaryingLongitudinalCompressionCriterion : CriterionDefinition<UnstiffenedPlateModel, LoadsUnstiffenedPlate>
{
    public UnstiffenedVaryingLongitudinalCompressionCriterion()
    {
        this.Reference = "RP-C201, Section 4.6";
        this.Description = "Buckling of un-stiffened plates with varying longitudinal stress";
    }

    public override bool Condition(EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate> c)
        => UnstiffenedPlateCheck.LoadType(c) == LoadTypeEnum.LinearVarLongitudinalComp
        && UnstiffenedPlateCheck.WidthThicknessRatio(c) > 42.0 * UnstiffenedPlateCheck.Epsilon(c);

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

        double sigmaxMax = Math.Max(sigmaX1Sd, sigmaX2Sd);
        double sigmaxMin = Math.Min(sigmaX1Sd, sigmaX2Sd);

        if (sigmaxMax == 0.0)
        {
            new ArgumentException("SigmaxMax is equal to 0.d0");
        }
        // kappa is the end stress ratio. For SigmaX1Sd = 100 and SigmaX2Sd = 50 it is 0.5, which
        // takes the first branch: kSigma = 8.2 / 1.55 ≈ 5.29.
        double kappa = sigmaxMin / sigmaxMax;
        double kSigma = 0.0;

        if (kappa >= 0.0 && kappa <= 1.0)
        {
            kSigma = 8.2 / (1.05 + kappa);
        }
        else if (kappa >= -1.0 && kappa < 0.0)
        {
            kSigma = 7.81 - 6.29 * kappa + 9.78 * Math.Pow(kappa, 2.0);
        }
        else if (kappa >= -2.0 && kappa < -1.0)
        {
            kSigma = 5.98 * Math.Pow((1.0 - kappa), 2.0);
        }

        // Continuing with b/t = 60 and Epsilon = 1: lambdaP = 60 / (28.4 × 2.30) ≈ 0.919. For
        // kappa outside −2 to 1 none of the branches above ran, and kSigma is still 0.
        double lambdaP = b_t / (28.4 * epsilon * Math.Sqrt(kSigma));
        double capC = 1.0;
        // Up to lambdaP = 0.673 the full yield stress is kept. Above it, 0.919 gives capC = (0.919
        // − 0.1925) / 0.844 ≈ 0.86, and with fy = 355 and gammaM = 1.15 the limit is about 266.
        if (lambdaP > 0.673)
        {
            capC = (lambdaP - 0.055 * (3.0 + kappa)) / Math.Pow(lambdaP, 2.0);
        }
        double maxStress = capC * fy / gammaM;

        return this.ValueLimit(sigmaxMax, maxStress);
    }
}
