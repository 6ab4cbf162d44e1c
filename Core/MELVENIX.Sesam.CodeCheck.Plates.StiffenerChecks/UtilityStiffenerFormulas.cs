using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

/// <summary>
/// Formulas of the stiffener and girder checks (DNV-RP-C201 section 7 and the cross-section
/// classification table of the ship rules, Sec.5 B.3).
/// </summary>
public static class UtilityStiffenerFormulas
{
    /// <summary>How the web or flange of a cross-section is stressed.</summary>
    public enum StressDistributionEnum
    {
        Compression,
        Bending,
        CompressionAndBending
    }

    /// <summary>Euler buckling strength fE = π²E (ie / lk)².</summary>
    public static double EulerBucklingStrength(double E, double ie, double lk)
    {
        return Math.PI * Math.PI * E * Math.Pow(ie / lk, 2);
    }

    /// <summary>factor · √(numerator / denominator), e.g. the reduced slenderness √(fr / fE).</summary>
    public static double FactorTimesSqrtOfRatio(double factor, double numerator, double denominator)
    {
        return factor * Math.Sqrt(numerator / denominator);
    }

    /// <summary>Imperfection factor μ = (0.34 + 0.08 z / ie)(λ̄ − 0.2).</summary>
    public static double ComputeMiu(double zHat, double ie, double barLambda)
    {
        return (0.34 + 0.08 * zHat / ie) * (barLambda - 0.2);
    }

    /// <summary>The b of the buckling curve's quadratic, 1 + μ + λ̄².</summary>
    public static double QuadraticEquationParameterB(double miu, double barLambda)
    {
        return 1 + miu + barLambda * barLambda;
    }

    /// <summary>Discriminant b² − 4ac of a x² − b x + c = 0.</summary>
    public static double QuadraticEquationDiscriminant(double a, double b, double c)
    {
        return b * b - 4 * a * c;
    }

    /// <summary>fk / fr = (b − √discriminant) / (2 λ̄²), the smaller root of the buckling curve.</summary>
    public static double CharacteristicBucklingStrengthRatio(double parameterB, double discriminant, double barLambda)
    {
        return (parameterB - Math.Sqrt(discriminant)) / (2 * barLambda * barLambda);
    }

    /// <summary>Area of the stiffener with its plate flange: half of each adjacent plate field, the web and the flange.</summary>
    public static double PlateAndStiffenerCrossSectionalArea(double s1, double s2, double t1, double t2, double webArea, double flangeArea)
    {
        return 0.5 * (s1 * t1 + s2 * t2) + webArea + flangeArea;
    }

    /// <summary>
    /// Web thickness reduced for shear: (1 − ρ) tw with ρ = (2 VSd / VRd − 1)², used when
    /// VSd ≥ 0.5 VRd; VSd ≥ VRd leaves no thickness.
    /// </summary>
    public static double StiffenerWebShearReduction(double designShearForce, double designShearResistance, double webThickness)
    {
        double rho = Math.Pow(2 * designShearForce / designShearResistance - 1, 2);
        return (1 - rho) * webThickness;
    }

    /// <summary>
    /// The tension field term of the interaction formulas: zero when no tension field is
    /// allowed or τSd ≤ τRd, else ((τSd − τRd) / (τRdy − τRd))².
    /// </summary>
    public static double TensionFieldParameter(StiffenerCheckModel.TensionFieldOption tensionField, double tauSd, double tauRd, double tauRdy)
    {
        if (tensionField == StiffenerCheckModel.TensionFieldOption.NoTensionField || tauSd <= tauRd)
        {
            return 0.0;
        }
        return Math.Pow((tauSd - tauRd) / (tauRdy - tauRd), 2);
    }

    /// <summary>
    /// Distances from the neutral axis of girder plus plate flange to the girder flange's outer
    /// fibre (zG) and to the plate's mid-plane (zP).
    /// </summary>
    public static (double zG, double zP) DistancesToNeutralAxis(double effectiveWidth1, double effectiveWidth2,
        double plateThickness1, double plateThickness2, double flangeThickness, double webHeight, double webArea, double flangeArea)
    {
        double plateArea = 0.5 * (effectiveWidth1 * plateThickness1 + effectiveWidth2 * plateThickness2);
        double tp = 0.5 * (plateThickness1 + plateThickness2);
        double zWeb = 0.5 * tp + 0.5 * webHeight;
        double zFlange = 0.5 * tp + webHeight + 0.5 * flangeThickness;
        double zP = (webArea * zWeb + flangeArea * zFlange) / (plateArea + webArea + flangeArea);
        return (0.5 * tp + webHeight + flangeThickness - zP, zP);
    }

    /// <summary>
    /// Stress ratio ψ = σ2 / σ1 of the web ends under the axial stress N / A and the bending
    /// stress σ, and α, the part of the web in compression when it is fully plastic,
    /// 0.5 + N / (2 fy tw hw), kept within 0..1.
    /// </summary>
    public static (double psi, double alpha) StressRatio(double fy, double nsd, double area, double sigma, double sectionModulus,
        double webHeight, double height, double webThickness, double flangeThickness)
    {
        double axial = nsd / area;
        double psi = (axial - sigma) / (axial + sigma);
        double alpha = Math.Clamp(0.5 + nsd / (2 * fy * webThickness * webHeight), 0.0, 1.0);
        return (psi, alpha);
    }

    /// <summary>Class (1 to 4) of a web, an internal part, from c / t against the table's limits times ε.</summary>
    public static int Table3WebClass(StressDistributionEnum stressDistribution, double webHeight, double webThickness, double epsilon, double psi, double alpha)
    {
        double ratio = webHeight / webThickness;
        double class1, class2, class3;
        switch (stressDistribution)
        {
            case StressDistributionEnum.Bending:
                (class1, class2, class3) = (72, 83, 124);
                break;
            case StressDistributionEnum.Compression:
                (class1, class2, class3) = (33, 38, 42);
                break;
            default:
                (class1, class2) = alpha > 0.5 ? (396 / (13 * alpha - 1), 456 / (13 * alpha - 1)) : (36 / alpha, 41.5 / alpha);
                class3 = psi > -1 ? 42 / (0.67 + 0.33 * psi) : 62 * (1 - psi) * Math.Sqrt(-psi);
                break;
        }
        return ClassOf(ratio, epsilon, class1, class2, class3);
    }

    /// <summary>Class (1 to 4) of an outstanding flange from c / t: 10, 11, 15 ε rolled, 9, 10, 14 ε welded.</summary>
    public static int Table3OutstandingFlanges(StressDistributionEnum stressDistribution, double flangeThickness, double flangeOutstand, double epsilon, SectionType fabrication)
    {
        double rolled = fabrication == SectionType.Rolled ? 1 : 0;
        return ClassOf(flangeOutstand / flangeThickness, epsilon, 9 + rolled, 10 + rolled, 14 + rolled);
    }

    /// <summary>The section's class is the highest class of its parts.</summary>
    public static int FinalCrossSectionClassification(int webClass, int flangeClass)
    {
        return Math.Max(webClass, flangeClass);
    }

    private static int ClassOf(double ratio, double epsilon, double class1, double class2, double class3)
    {
        if (ratio <= class1 * epsilon) return 1;
        if (ratio <= class2 * epsilon) return 2;
        return ratio <= class3 * epsilon ? 3 : 4;
    }
}
