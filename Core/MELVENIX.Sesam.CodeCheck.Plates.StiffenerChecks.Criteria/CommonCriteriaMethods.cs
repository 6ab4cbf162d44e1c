using MELVENIX.Sesam.CodeCheck.Core;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria;

/// <summary>
/// This class provides criteria methods shared by the stiffener checks.
/// </summary>
public static class CommonCriteriaMethods
{
    /// <summary>
    /// This function returns true if effective plate width of Se1 and Se2 are both nonzero, i.e. the structure is prone to buckling
    /// </summary>
    /// <param name="evaluationContext">The EvaluationContext object holds stiffener check domain model elements as wel as engineering model stiffener loads and intermediate calculations.</param>
    /// <returns>True if the stiffener checks should be performed.</returns>
    public static bool CommonEffectiveWidthCondition(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext)
    {
        EngineeringModelPlateGeometry plateGeometry = evaluationContext.Loads.EffectivePlateGeometry;

        // A width of exactly zero on either side disables the stiffener checks.
        return plateGeometry.Se1 > 0.0 && plateGeometry.Se2 > 0.0;
    }

    /// <summary>
    /// This method classifies the web and the outstanding flange of the stiffener cross-section.
    /// </summary>
    /// <param name="evaluationContext">The EvaluationContext object holds stiffener check domain model elements as wel as engineering model stiffener loads and intermediate calculations.</param>
    public static void BasisConditionCrossSectionClassification(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext)
    {
        // Input parameters
        var stiffenerCheckModel  = evaluationContext.Model;
        var load                 = evaluationContext.Loads;

        double fy    = stiffenerCheckModel.Material.fy;
        double nsd   = load.Nsd;
        var independentCrossSectionParameters = StiffenerCheck.GetIndependentProperties(evaluationContext);
        // The flange and web areas are added together to give the axial area used in the stress
        // ratio.
        double afld  = independentCrossSectionParameters.AreaFlange + independentCrossSectionParameters.AreaWeb;
        // sigma is always zero in this method, so a nonzero nsd always selects Compression and
        // StressRatio is never called.
        double sigma = 0.0;
        // The section modulus for the stress ratio is the inertia divided by half the web height.
        double wpz   = independentCrossSectionParameters.InertiaMomentY / (independentCrossSectionParameters.WebHeight / 2.0);
        double hw    = independentCrossSectionParameters.WebHeight;
        double height       = stiffenerCheckModel.Section.Height;
        double webThickness = stiffenerCheckModel.Section.WebThickness;
        double tf           = stiffenerCheckModel.Section.FlangeThickness;

        UtilityStiffenerFormulas.StressDistributionEnum stressDistributionType = UtilityStiffenerFormulas.StressDistributionEnum.CompressionAndBending;
        // This is an exact comparison with zero, so even a tiny nonzero axial force counts as
        // compression.
        if (nsd == 0.0)
        {
            stressDistributionType = UtilityStiffenerFormulas.StressDistributionEnum.Bending;
        }
        else if (sigma == 0.0)
        {
            stressDistributionType = UtilityStiffenerFormulas.StressDistributionEnum.Compression;
        }

        // For the pure Bending and Compression cases, psi and alpha stay at zero when passed to
        // the web table.
        double psiWeb = 0.0;
        double alphaWeb = 0.0;
        // When both an axial and a bending stress are present.
        if (stressDistributionType == UtilityStiffenerFormulas.StressDistributionEnum.CompressionAndBending)
        {
            (psiWeb, alphaWeb) = UtilityStiffenerFormulas.StressRatio(fy, nsd, afld, sigma, wpz, hw, height, webThickness, tf);
        }
        // <MELVENIX RULES FOR CLASSIFICATION OF Ships - Part 3 Chapter 1 Newbuilding , 2014, July2014, Sec.5.B.3.6,B.3.7#
        var crossSectionClassWeb = UtilityStiffenerFormulas.Table3WebClass(stressDistributionType, hw, webThickness, stiffenerCheckModel.Epsilon, psiWeb, alphaWeb);

        // <MELVENIX RULES FOR CLASSIFICATION OF Ships - Part 3 Chapter 1 Newbuilding , 2014, July2014, Sec.5.B.3.2#
        // b: Length of outstanding flange (one side), measured from the outer edge of the section to the flange/web intersection.
        double b = independentCrossSectionParameters.FlangeOutstand;
        var crossSectionClassFlange = UtilityStiffenerFormulas.Table3OutstandingFlanges(stressDistributionType, tf, b, stiffenerCheckModel.Epsilon, stiffenerCheckModel.SectionTypeFabrication);

        // The classification result from this call is not stored or returned by this method.
        UtilityStiffenerFormulas.FinalCrossSectionClassification(crossSectionClassWeb, crossSectionClassFlange);
    }
}
