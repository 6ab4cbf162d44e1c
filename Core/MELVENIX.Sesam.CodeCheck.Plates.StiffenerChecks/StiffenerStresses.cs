using MELVENIX.Sesam.CodeCheck.Plates.UnstiffenedPlate;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

/// <summary>
/// Characteristic stresses of the plate field between stiffeners (DNV-RP-C201 section 6 and 7).
/// </summary>
public static class StiffenerStresses
{
    /// <summary>
    /// Resistance of the plate field to transverse compression, σy,R = (1.3 t/l √(E/fy) +
    /// κ (1 − 1.3 t/l √(E/fy))) fy kp, with κ and kp of the unstiffened plate for s / t.
    /// </summary>
    public static double PlateResistanceForEffectivePlateWidthSeOne(double E, double fy, double stiffenerLength, double psd,
        double plateThickness, double stiffenerSpacing)
    {
        double widthThicknessRatio = stiffenerSpacing / plateThickness;
        double lambdac = UtilityUnstiffenedFormulas.ComputeLambdac(widthThicknessRatio, fy, E);
        double kappa = UtilityUnstiffenedFormulas.ComputeKappa(lambdac, UtilityUnstiffenedFormulas.ComputeMiu(lambdac));
        double kp = UtilityUnstiffenedFormulas.ComputeKp(psd, widthThicknessRatio, fy, UtilityUnstiffenedFormulas.ComputeHalpha(widthThicknessRatio));
        double tik = 1.3 * (plateThickness / stiffenerLength) * Math.Sqrt(E / fy);
        return (tik + kappa * (1 - tik)) * fy * kp;
    }

    /// <summary>
    /// Elastic critical shear stress of the plate field between stiffeners, τcrl = kl 0.904 E (t/s)²,
    /// kl = 5.34 + 4 (s/l)² for l ≥ s, else 5.34 (s/l)² + 4; s and t the means of both sides.
    /// </summary>
    public static double CriticalShearStressPlatePanelBetweenStiffeners(StiffenerCheckModel model)
    {
        double s = 0.5 * (model.PlateGeometry.S1 + model.PlateGeometry.S2);
        double t = 0.5 * (model.PlateGeometry.T1 + model.PlateGeometry.T2);
        double l = model.StiffenerLength;
        double kl = l >= s ? 5.34 + 4 * Math.Pow(s / l, 2) : 5.34 * Math.Pow(s / l, 2) + 4;
        return kl * 0.904 * model.Material.E * Math.Pow(t / s, 2);
    }
    /// <summary>
    /// Equivalent axial stress of the design axial force over the plate and stiffener area, at
    /// both ends: σx,Sd = NSd / (As + s t).
    /// </summary>
    public static double[] EquivalentAxialStress(StiffenerCheckModel model, double NxSd)
    {
        double sigma = NxSd / (model.PlateGeometry.Area + model.GeneralSection.Area);
        return [sigma, sigma];
    }

    /// <summary>
    /// Axial force induced by a tension field in the plate, τtf s t with τtf = τSd − τcrl when
    /// a tension field is allowed and τSd exceeds τcrl; else 0.
    /// </summary>
    public static double GetTautfInducedForce(StiffenerCheckModel model, double tauSd, StiffenerCheckModel.TensionFieldOption tensionField)
    {
        if (tensionField == StiffenerCheckModel.TensionFieldOption.NoTensionField)
            return 0;
        double tauTf = tauSd - CriticalShearStressPlatePanelBetweenStiffeners(model);
        return tauTf > 0 ? tauTf * model.PlateGeometry.Area : 0;
    }
}
