/*
 * Runs the buckling check of a stiffener treated as a continuous equivalent beam-column and
 * reduces many sub-criteria to one governing result. Check first screens the two support types,
 * then runs the initial shear check and records the design lateral load. GetCriteriaResult then
 * evaluates the plate-side and/or stiffener-side interaction formulas, followed by the shear,
 * plate-resistance, local-buckling and Euler sub-criteria. When z* optimization is on,
 * ComputeZStarOptimal picks z* from crossings of the linear usage-factor lines returned by the
 * sub-criteria's GetABCD methods, and writes it into the shared loads before those sub-criteria
 * read it. The governing usage factor is the maximum over all sub-results, and Check then records
 * inputs and intermediate values on the result.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;
using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Sections;
using MELVENIX.Sesam.SifApi.Core;
using System.Globalization;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria;

public class ContinuousStiffenerCheckCriterion : ContinuousStiffenerCheckCriterionDefinition
{
    #region Constructors

    public ContinuousStiffenerCheckCriterion()
    {
        Description = "MELVENIX-RP-C201, Section 6.10 Buckling check of equivalent beam-column. Buckling check of equivalent beam-column, max usage factor as continuous stiffener";
        Reference = "Section 6.10.2";
    }
    #endregion Constructors

    #region Public Methods

    /// <summary>
    /// Checks at both plate and stiffener side with all the effects included.
    /// This check is only performed if both stiffener supports are continuous.
    /// </summary>
    /// <param name="evaluationContext">
    /// </param>
    /// <returns>
    /// The criterion result with the sub-criteria results.
    /// </returns>
    public override CriterionResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext)
    {
        // Two sniped ends end the check at once with a zero usage factor and no sub-results, so
        // none of the sub-criteria below run for such a stiffener.
        if (evaluationContext.Model.FirstCrossSectionSupportType == StiffenerCheckModel.StiffenerBoundaryConditionOption.Sniped
       && evaluationContext.Model.ThirdCrossSectionSupportType == StiffenerCheckModel.StiffenerBoundaryConditionOption.Sniped) // Both sniped
        {
            CriterionType criterionType = CriterionType.UserDefined;
            var criterion = this;
            var sniped = new Utilization(0, 1, this, evaluationContext.Model.CapacityModelId);
            var entityReference = evaluationContext.Model.EntityReference;

            return new(criterionType, criterion, sniped, entityReference);
        }
        else if (evaluationContext.Model.FirstCrossSectionSupportType != evaluationContext.Model.ThirdCrossSectionSupportType)
        {
            Logger.LogError($"*** Mixed boundary conditions are not yet implemented. The first and second cross-section support types are not equal.{Environment.NewLine}" +
                $"First cross-section support type: {evaluationContext.Model.FirstCrossSectionSupportType.ToString()}{Environment.NewLine}" +
                $"Second cross-section support type: {evaluationContext.Model.ThirdCrossSectionSupportType.ToString()}{Environment.NewLine}".ToString(CultureInfo.InvariantCulture), false);

            throw new SesamCoreUlsCapacityModelException($"{GetType().Name}.{nameof(CriterionResult)}" + "." + RPC201References.Messages.AbortsCurrentCapacityModel);
        }

        // Initial shear check
        StiffenerCheck.InitialShearCheck(evaluationContext, GetType().Name);

        // Compute parameters related to the equivalent lateral loads
        var designLateralLoad = StiffenerCheck.ComputeDesignLateralLoad(StiffenerCheck.GetIndependentProperties(evaluationContext), StiffenerCheck.GetDependentProperties(evaluationContext), evaluationContext.Model, evaluationContext.Loads);
        // The lateral load parameters computed just above are stored on the evaluation context
        // under the DesignLateralLoadParameters name. GetCriteriaResult records the value returned
        // by GetDesignLateralLoad under the same name again.
        evaluationContext.RecordVariableValue(VariableDefinition.DefineTypedVariable<DesignLateralLoadParameters>(nameof(DesignLateralLoadParameters), "The equivalent lateral load parameters"), designLateralLoad);

        // Check z_star
        if (evaluationContext.Model.OptimizeZStar == StiffenerCheckModel.OptimizeZStarOption.On)
        {
            // Records the incoming x, y and z of z* before GetCriteriaResult may overwrite its
            // third component with an optimized value.
            evaluationContext.RecordVariableValue(VariableDefinition.DefineTypedVariable<double[]>("CrossSectionDistanceZStar", "The distance from the neutral axis of the combined cross-section to the working point of the axial force"), (double[])[evaluationContext.Loads.CrossSectionDistanceXyzStar[0], evaluationContext.Loads.CrossSectionDistanceXyzStar[1], evaluationContext.Loads.CrossSectionDistanceXyzStar[2]]);
        }

        Dictionary<string, CriterionResult> criteriaResults;
        // Only two continuous ends reach the sub-criteria. Equal support types that are neither
        // both sniped nor both continuous fall through to the exception in the else branch.
        if (evaluationContext.Model.FirstCrossSectionSupportType == StiffenerCheckModel.StiffenerBoundaryConditionOption.Continuous
            && evaluationContext.Model.ThirdCrossSectionSupportType == StiffenerCheckModel.StiffenerBoundaryConditionOption.Continuous) // Both continuous
        {
            // criterion9 is passed after criterion11 because GetCriteriaResult takes the
            // plate-resistance sub-criteria before the shear sub-criterion.
            criteriaResults = GetCriteriaResult(
                evaluationContext,
                criterionEuler,
                criterion1,
                criterion2,
                criterion3,
                criterion4,
                criterion5,
                criterion6,
                criterion7,
                criterion8,
                criterion10,
                criterion11,
                criterion9,
                criterion13,
                criterion14
                );
        }
        else
        {
            // Mixed boundary conditions
            throw new SesamCoreUlsCapacityModelException($"{this.GetType().Name}.{nameof(CriterionResult)} -- Mixed boundary conditions are not yet implemented. " + RPC201References.Messages.AbortsCurrentCapacityModel);
        }
            
        // The column check side decides below which optimized z* entries exist on the context and
        // can be recorded.
        var columnCheckSide = StiffenerCheck.GetDesignLateralLoad(evaluationContext).ColumnCheckSide;
        var criteriaResultsList = new List<CriterionResult>();
        var usageFactorList = new List<double>();
        // Every sub-result is kept for the returned result and its usage factor is collected for
        // the maximum. The maximum does not depend on the order in which the dictionary
        // enumerates.
        foreach (var item in criteriaResults)
        {
            // Add all results to the list
            criteriaResultsList.Add(item.Value);
            usageFactorList.Add(item.Value.Utilization.UsageFactor);
        }
        var subResults = criteriaResultsList.ToArray();

        // Maximum checks
        double maxUsageFactor =usageFactorList.Max();

        // The list is never empty, because GetCriteriaResult always adds the six sub-criteria that
        // do not depend on the side, so Max cannot throw. Example: sub-results of 0.62, 0.91 and
        // 0.40 give a governing usage factor of 0.91.
        var utilization = new Utilization(
            maxUsageFactor,
            1,
            this,
            evaluationContext.Model.CapacityModelId);
        // The sub-results are attached so that each sub-criterion's usage factor stays visible
        // beside the governing maximum.
        var criterionResult = new CriterionResult(
            CriterionType.UserDefined,
            this,
            utilization,
            evaluationContext.Model.EntityReference,
            subResults);
        // Plate dimensions
        criterionResult.RecordVariableValue(Se1, evaluationContext.Loads.EffectivePlateGeometry.Se1);
        criterionResult.RecordVariableValue(Se2, evaluationContext.Loads.EffectivePlateGeometry.Se2);
        // Thickness is the mean of T1 and T2, e.g. 10 and 14 give 12. Width below is the mean of
        // S1 and S2 in the same way.
        var plateThickness = 0.5 * (evaluationContext.Model.PlateGeometry.T1 + evaluationContext.Model.PlateGeometry.T2);
        criterionResult.RecordVariableValue(PlateThickness, plateThickness);
        var plateWidth = 0.5 * (evaluationContext.Model.PlateGeometry.S1 + evaluationContext.Model.PlateGeometry.S2);
        criterionResult.RecordVariableValue(PlateWidth, plateWidth);

        // Record combined cross-section variables
        var independentCrossSectionProperties = StiffenerCheck.GetDependentProperties(evaluationContext);
        // Area and inertia moments of the combined cross-section come from
        // StiffenerCheck.GetDependentProperties.
        criterionResult.RecordVariableValue(EffectiveAreaCombinedCrossSection, independentCrossSectionProperties.EffectiveAreaCombinedCrossSection);
        criterionResult.RecordVariableValue(InertiaMomentY, independentCrossSectionProperties.InertiaMomentY);
        criterionResult.RecordVariableValue(InertiaMomentZ, independentCrossSectionProperties.InertiaMomentZ);
        criterionResult.RecordVariableValue(InertiaMomentYZ, independentCrossSectionProperties.InertiaMomentYZ);

        // Record combined cross-section variables
        var dependentCrossSectionProperties = StiffenerCheck.GetIndependentProperties(evaluationContext);
        // Isp and Ipo come from StiffenerCheck.GetIndependentProperties.
        criterionResult.RecordVariableValue(Isp, dependentCrossSectionProperties.Isp);
        criterionResult.RecordVariableValue(Ipo, dependentCrossSectionProperties.Ipo);

        criterionResult.RecordVariableValue(Nsd, evaluationContext.Loads.Nsd);
        // SigmaXSd and SigmaXSd1 both take the first element of the SigmaXSd array, and SigmaXSd2
        // takes the second.
        criterionResult.RecordVariableValue(SigmaXSd, evaluationContext.Loads.SigmaXSd[0]);
        criterionResult.RecordVariableValue(SigmaXSd1, evaluationContext.Loads.SigmaXSd[0]);
        criterionResult.RecordVariableValue(SigmaXSd2, evaluationContext.Loads.SigmaXSd[1]);
        criterionResult.RecordVariableValue(SigmaYSd, evaluationContext.Loads.SigmaYSd);
        criterionResult.RecordVariableValue(SigmaY1Sd, evaluationContext.Loads.SigmaY1Sd);
        criterionResult.RecordVariableValue(SigmaY2Sd, evaluationContext.Loads.SigmaY2Sd);
        criterionResult.RecordVariableValue(TauSd, evaluationContext.Loads.TauSd);

        // Record variables related to the lateral loads
        var designLoad = StiffenerCheck.GetDesignLateralLoad(evaluationContext);
        // Direction, finite-element and design lateral loads are recorded separately for the plate
        // side and the stiffener side.
        criterionResult.RecordVariableValue(Qdir, designLoad.Qdir);
        criterionResult.RecordVariableValue(QFE, designLoad.QFE);
        criterionResult.RecordVariableValue(Q0P, designLoad.Q0PlateSide);
        criterionResult.RecordVariableValue(Q0S, designLoad.Q0StiffenerSide);
        criterionResult.RecordVariableValue(QSdP, designLoad.QSdPlateSide);
        criterionResult.RecordVariableValue(QSdS, designLoad.QSdStiffenerSide);
        criterionResult.RecordVariableVector(StiffenerSectionEccentricity, evaluationContext.Model.EngineeringTransformationEccentricityAndSectionOrientation.Eccentricity);
        criterionResult.RecordVariableVector(StiffenerSectionOrientation, evaluationContext.Model.EngineeringTransformationEccentricityAndSectionOrientation.Orientation.Z.Xyz);
        criterionResult.RecordVariableVector(CombinedSectionDistances, evaluationContext.Loads.CombinedSectionDistances);
        criterionResult.RecordVariableVector(CombinedSectionDistancesEffective, evaluationContext.Loads.CombinedSectionDistancesEffective);
        var (ReferencedSectionModulziDistanceHigherValue, ReferencedSectionModulziDistanceLowerValue) = CombinedCrossSectionComputer.GetSectionModuliDistances(StiffenerCheck.GetDependentProperties(evaluationContext));
        // The limits are recorded as [-lower, higher], the same bounds ComputeZStarOptimal clamps
        // z* into. For example, distances of 0.3 and 0.1 give [-0.1, 0.3].
        criterionResult.RecordVariableVector(CrossSectionLimits, [-ReferencedSectionModulziDistanceLowerValue, ReferencedSectionModulziDistanceHigherValue]);
        if (evaluationContext.Model.OptimizeZStar == StiffenerCheckModel.OptimizeZStarOption.On)
        {
            // Only a side that GetCriteriaResult evaluated has an optimized z* stored on the
            // context, so reading the other side would throw. Last() takes the z component of the
            // stored x, y, z array.
            if (columnCheckSide == ColumnCheckSideOption.PlateSide || columnCheckSide == ColumnCheckSideOption.BothSides)
            {
                criterionResult.RecordVariableVector(OptimizedCrossSectionDistanceXyzStarPlateSide, [GetOptimizedZStarAtPlateSide(evaluationContext).Last()]);
            }
            if (columnCheckSide == ColumnCheckSideOption.StiffenerSide || columnCheckSide == ColumnCheckSideOption.BothSides)
            {
                criterionResult.RecordVariableVector(OptimizedCrossSectionDistanceXyzStarStiffenerSide, [GetOptimizedZStarAtStiffenerSide(evaluationContext).Last()]);
            }
        }
        else
        {
            // Without optimization, the z component of z* from the loads is recorded.
            // GetCriteriaResult has already required it to lie within 1e-6 of zero.
            criterionResult.RecordVariableVector(CrossSectionDistanceXyzStar, [evaluationContext.Loads.CrossSectionDistanceXyzStar.Last()]);
        }
        criterionResult.RecordVariableVector(AxialLoads, evaluationContext.Loads.AxialForces);
        criterionResult.RecordVariableVector(AxialLoadsPlate, evaluationContext.Loads.AxialForcesPlate);
        criterionResult.RecordVariableVector(AxialLoadsBeam, evaluationContext.Loads.AxialForcesBeam);
        criterionResult.RecordVariableVector(MomentsAboutNeutralAxis, evaluationContext.Loads.MomentsAboutNeutralAxis);
        criterionResult.RecordVariableVector(MomentsAboutNeutralAxisPlate, evaluationContext.Loads.MomentsAboutNeutralAxisPlate);
        criterionResult.RecordVariableVector(MomentsAboutNeutralAxisBeamForce, evaluationContext.Loads.MomentsAboutNeutralAxisBeamForce);
        criterionResult.RecordVariableVector(MomentsAboutNeutralAxisBeamMoment, evaluationContext.Loads.MomentsAboutNeutralAxisBeamMoment);
        criterionResult.RecordVariableVector(AverageLongitudinalMembraneStresses, evaluationContext.Loads.AverageLongitudinalMembraneStresses);
        criterionResult.RecordVariableVector(AverageTransverseMembraneStresses, evaluationContext.Loads.AverageTransverseMembraneStresses);
        criterionResult.RecordVariableVector(AverageShearStresses, evaluationContext.Loads.AverageShearStresses);
        return criterionResult;
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// The conditions of the analysed section shall be in accordance
    /// with 6.13.5 if the stiffener local bucking criterion is applicable.
    /// </summary>
    /// <param name="evaluationContext"></param>
    /// <returns></returns>
    private bool ConditionSection8(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext)
    {
        double UsageFactorPlateSide = criterion13.Check(evaluationContext).Utilization.UsageFactor;
        double UsageFactorStiffenerSide = criterion14.Check(evaluationContext).Utilization.UsageFactor;
        if (StiffenerCheckModel.GetSupportType(evaluationContext.Model) == StiffenerCheckModel.StiffenerBoundaryConditionOption.Continuous
            && UsageFactorPlateSide <= 1d && UsageFactorStiffenerSide <= 1d)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Reads the array that GetCriteriaResult stored under this key during the plate-side pass, so
    /// it must run after that pass. A missing entry aborts the current capacity model.
    /// </summary>
    private static double[] GetOptimizedZStarAtPlateSide(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext)
    {
        object? xyzStar;
        evaluationContext.TryGetObject("OptimizedCrossSectionDistanceZStarPlateSide", out xyzStar);
        if (xyzStar == null)
        {
            throw new SesamCoreUlsCapacityModelException(@$"{nameof(ContinuousStiffenerCheckCriterionDefinition)}.{nameof(GetOptimizedZStarAtPlateSide)} -- z* is not available. " + RPC201References.Messages.AbortsCurrentCapacityModel);
        }
        return (double[])xyzStar;
    }

    /// <summary>
    /// Stiffener-side counterpart of the reader above, depending on the stiffener-side pass of
    /// GetCriteriaResult.
    /// </summary>
    private static double[] GetOptimizedZStarAtStiffenerSide(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext)
    {
        object? xyzStar;
        evaluationContext.TryGetObject("OptimizedCrossSectionDistanceZStarStiffenerSide", out xyzStar);
        if (xyzStar == null)
        {
            throw new SesamCoreUlsCapacityModelException(@$"{nameof(ContinuousStiffenerCheckCriterionDefinition)}.{nameof(GetOptimizedZStarAtStiffenerSide)} -- z* is not available. " + RPC201References.Messages.AbortsCurrentCapacityModel);
        }
        return (double[])xyzStar;
    }

    /// <summary>
    /// Returns sub-criterion results keyed by each sub-criterion's Reference. Dictionary.Add throws
    /// on a repeated key, so all references must differ. Each side writes its own z* into the
    /// shared loads array before its sub-criteria read it. The plate side runs first, so the common
    /// checks at the end see the last value written.
    /// </summary>
    public static Dictionary<string, CriterionResult> GetCriteriaResult(
    EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext,
    ContinuousStiffenerCheckSubCriterionEuler criterionEuler,
    ContinuousStiffenerCheckSubCriterion1 criterion1,
    ContinuousStiffenerCheckSubCriterion2 criterion2,
    ContinuousStiffenerCheckSubCriterion3 criterion3,
    ContinuousStiffenerCheckSubCriterion4 criterion4,
    ContinuousStiffenerCheckSubCriterion5 criterion5,
    ContinuousStiffenerCheckSubCriterion6 criterion6,
    ContinuousStiffenerCheckSubCriterion7 criterion7,
    ContinuousStiffenerCheckSubCriterion8 criterion8,
    PlateResistanceBetweenStiffenersCriterionSubCriterion1 criterion10,
    PlateResistanceBetweenStiffenersCriterionSubCriterion2 criterion11,
    StiffenerShearCheckCriterionSubCriterion1 criterion9,
    StiffenerLocalBucklingCriterionSubCriterion1 criterion13,
    StiffenerLocalBucklingCriterionSubCriterion2 criterion14
     )
    {
        var criteria = new Dictionary<string, CriterionResult>();

        var designLoad = StiffenerCheck.GetDesignLateralLoad(evaluationContext);
        var columnCheckSide = designLoad.ColumnCheckSide;
        // BothSides runs this plate-side block and then the stiffener-side block below.
        if (columnCheckSide == ColumnCheckSideOption.PlateSide || columnCheckSide == ColumnCheckSideOption.BothSides)
        {
            // Record dynamic variables
            evaluationContext.RecordVariableValue(VariableDefinition.DefineTypedVariable<DesignLateralLoadParameters>(nameof(DesignLateralLoadParameters), "The equivalent lateral load parameters"), designLoad);

            // Check z_star
            if (evaluationContext.Model.OptimizeZStar == StiffenerCheckModel.OptimizeZStarOption.On)
            {
                // Only the z component in the shared loads is replaced. criterion1 to criterion4
                // below read it from there, and the full x, y, z triple is stored for
                // GetOptimizedZStarAtPlateSide.
                evaluationContext.Loads.CrossSectionDistanceXyzStar[2] = ComputeZStarOptimal(evaluationContext, true);
                evaluationContext.RecordVariableValue(VariableDefinition.DefineTypedVariable<double[]>("OptimizedCrossSectionDistanceZStarPlateSide", "The optimized distance from the neutral axis of the combined cross-section to the working point of the axial force at the plate side"), (double[])[evaluationContext.Loads.CrossSectionDistanceXyzStar[0], evaluationContext.Loads.CrossSectionDistanceXyzStar[1], evaluationContext.Loads.CrossSectionDistanceXyzStar[2]]);
            }
            else // verify that z* is zero
            {
                // With optimization off, z* must already be zero. A value such as 0.00001 exceeds
                // the 1e-6 tolerance and aborts the capacity model.
                if (Math.Abs(evaluationContext.Loads.CrossSectionDistanceXyzStar[2]) > 0.000001)
                {
                    throw new SesamCoreUlsCapacityModelException($"{nameof(ContinuousStiffenerCheckCriterion)}.{nameof(GetCriteriaResult)} -- z* is not zero, z* = " + evaluationContext.Loads.CrossSectionDistanceXyzStar[2].ToString(CultureInfo.InvariantCulture) + RPC201References.Messages.AbortsCurrentCapacityModelB);
                }
            }

            // Plate-side interaction formulas, evaluated at the z* just set or verified.
            criteria.Add(criterion1.Reference!, criterion1.Check(evaluationContext));

            criteria.Add(criterion2.Reference!, criterion2.Check(evaluationContext));

            criteria.Add(criterion3.Reference!, criterion3.Check(evaluationContext));

            criteria.Add(criterion4.Reference!, criterion4.Check(evaluationContext));
        }
        if (columnCheckSide == ColumnCheckSideOption.StiffenerSide || columnCheckSide == ColumnCheckSideOption.BothSides)
        {
            // Record dynamic variables
            evaluationContext.RecordVariableValue(VariableDefinition.DefineTypedVariable<DesignLateralLoadParameters>(nameof(DesignLateralLoadParameters), "The equivalent lateral load parameters"), designLoad);

            // Check z_star
            if (evaluationContext.Model.OptimizeZStar == StiffenerCheckModel.OptimizeZStarOption.On)
            {
                // This replaces any plate-side optimum, so after BothSides the loads hold the
                // stiffener-side value for the remaining sub-criteria.
                evaluationContext.Loads.CrossSectionDistanceXyzStar[2] = ComputeZStarOptimal(evaluationContext, false);
                evaluationContext.RecordVariableValue(VariableDefinition.DefineTypedVariable<double[]>("OptimizedCrossSectionDistanceZStarStiffenerSide", "The optimized distance from the neutral axis of the combined cross-section to the working point of the axial force at the stiffener side"), (double[])[evaluationContext.Loads.CrossSectionDistanceXyzStar[0], evaluationContext.Loads.CrossSectionDistanceXyzStar[1], evaluationContext.Loads.CrossSectionDistanceXyzStar[2]]);
            }
            else // verify that z* is zero
            {
                if (Math.Abs(evaluationContext.Loads.CrossSectionDistanceXyzStar[2]) > 0.000001)
                {
                    throw new SesamCoreUlsCapacityModelException($"{nameof(ContinuousStiffenerCheckCriterion)}.{nameof(GetCriteriaResult)} -- z* is not zero, z* = " + evaluationContext.Loads.CrossSectionDistanceXyzStar[2].ToString(CultureInfo.InvariantCulture) + RPC201References.Messages.AbortsCurrentCapacityModelB);
                }
            }

            // Stiffener-side interaction formulas, evaluated at the stiffener-side z*.
            criteria.Add(criterion5.Reference!, criterion5.Check(evaluationContext));

            criteria.Add(criterion6.Reference!, criterion6.Check(evaluationContext));

            criteria.Add(criterion7.Reference!, criterion7.Check(evaluationContext));

            criteria.Add(criterion8.Reference!, criterion8.Check(evaluationContext));

        }

        // These sub-criteria run for every column check side and see whichever z* was written
        // last.
        criteria.Add(criterion9.Reference!, criterion9.Check(evaluationContext));

        criteria.Add(criterion10.Reference!, criterion10.Check(evaluationContext));

        criteria.Add(criterion11.Reference!, criterion11.Check(evaluationContext));

        // The conditions of the analyzed section shall be in accordance with 6.13.5.
        criteria.Add(criterion13.Reference!, criterion13.Check(evaluationContext));

        criteria.Add(criterion14.Reference!, criterion14.Check(evaluationContext));

        criteria.Add(criterionEuler.Reference!, criterionEuler.Check(evaluationContext));

        return criteria;
    }

    /// <summary>
    /// Checks if the optimized value of zStar is placed within the limits of the cross-sections
    /// </summary>
    /// <returns>
    /// The value of zStar, new or unchanged
    /// </returns>
    public static double ComputeZStarOptimal(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext, bool CheckPlateSide, bool testOutsideLimits = true)
    {
        var dependentCrossSectionProperties = StiffenerCheck.GetDependentProperties(evaluationContext);

        var zStarOptimal = ComputeZStar(evaluationContext, CheckPlateSide);
        // Passing testOutsideLimits as false returns the raw crossing value, which may lie outside
        // the cross-section.
        if (!testOutsideLimits)
        {
            return zStarOptimal;
        }

        // The second element of the tuple is the lower distance, as the CrossSectionLimits
        // recording in Check shows. z* is clamped into [-second, first].
        var (sectionModuliDistancesHigherValue, ReferencedSectionModulziDistanceHigherValue) = CombinedCrossSectionComputer.GetSectionModuliDistances(dependentCrossSectionProperties);

        // Example: with distances of 0.3 and 0.1, a z* of -0.25 becomes -0.1, a z* of 0.4 becomes
        // 0.3, and a z* of 0.2 is returned unchanged.
        if (zStarOptimal < -ReferencedSectionModulziDistanceHigherValue)
        {
            zStarOptimal = -ReferencedSectionModulziDistanceHigherValue;
        }
        else if (zStarOptimal > sectionModuliDistancesHigherValue)
        {
            zStarOptimal = sectionModuliDistancesHigherValue;
        }
        return zStarOptimal;
    }
    
    /// <summary>
    /// Picks z* among the points where the usage-factor lines of the four coefficient sets cross.
    /// Set 0 is crossed with sets 2 and 3, and set 1 is crossed with sets 2 and 3. Each point is
    /// scored on the line of set 0 or set 1, and the point with the highest score is returned.
    /// </summary>
    public static double ComputeZStar(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext, bool CheckPlateSide)
    {
        // Each tuple is positional (A, B, C, D), and the list order from GetCoefficients decides
        // which sets are crossed.
        var coefficients = GetCoefficients(evaluationContext, CheckPlateSide);

        var (Ai, Bi, Ci, Di) = coefficients[0];
        var (Aj, Bj, Cj, Dj) = coefficients[1];
        var (Ak, Bk, Ck, Dk) = coefficients[2];
        var (Al, Bl, Cl, Dl) = coefficients[3];

        // Compute top as root of Euler and Lc/2
        double zStarEuler_and_Lc_dev_2 = 0d;
        // Nearly parallel lines, with slopes differing by no more than 1e-6, have no usable
        // crossing. That candidate then stays at 0 and is still scored at z* = 0.
        if (Math.Abs(Ai - Ak) > 0.000001)
        {
            zStarEuler_and_Lc_dev_2 = ComputeIntersectionPoint(Ai, Ak, Bi, Bk, Ci, Ck);
        }

        // Compute top as root of Euler and -Lc/2
        double zStarEuler_and_minus_Lc_dev_2 = 0d;
        if (Math.Abs(Ai - Al) > 0.000001)
        {
            zStarEuler_and_minus_Lc_dev_2 = ComputeIntersectionPoint(Ai, Al, Bi, Bl, Ci, Cl);
        }

        // Compute top as root of Lc/2 and -Lc/2
        double zStarLc_dev_2_and_minus_Lc_dev_2 = 0d;
        if (Math.Abs(Aj - Ak) > 0.000001)
        {
            zStarLc_dev_2_and_minus_Lc_dev_2 = ComputeIntersectionPoint(Aj, Ak, Bj, Bk, Cj, Ck);
        }

        // Compute top as root of Lc/2 and -Lc/2
        double zStarMinusLc_dev_2_and_minus_Lc_dev_2 = 0d;
        if (Math.Abs(Aj - Al) > 0.000001)
        {
            zStarMinusLc_dev_2_and_minus_Lc_dev_2 = ComputeIntersectionPoint(Aj, Al, Bj, Bl, Cj, Cl);
        }

        // Evaluate USF from Euler
        var usageFactorEuler = ComputeUsageFactor(zStarEuler_and_Lc_dev_2, Ai, Bi, Ci, Di);

        // Evaluate USF from Euler
        var usageFactorMinus_Euler = ComputeUsageFactor(zStarEuler_and_minus_Lc_dev_2, Ai, Bi, Ci, Di);

        // Evaluate USF from Lc/2
        var usageFactorLc_dev_2 = ComputeUsageFactor(zStarLc_dev_2_and_minus_Lc_dev_2, Aj, Bj, Cj, Dj);

        // Evaluate USF from -Lc/2
        var usageFactorMinusLc_dev_2 = ComputeUsageFactor(zStarMinusLc_dev_2_and_minus_Lc_dev_2, Aj, Bj, Cj, Dj);

        // Compare USF for Euler, Lc/2 and -Lc/2
        double usageFactorMax = usageFactorEuler;
        // Only a strictly larger score replaces the current best, so ties keep the earlier
        // candidate. Example: scores of 1.2, 1.5, 0.9 and 1.5 select the second candidate.
        var zStarOptimal = zStarEuler_and_Lc_dev_2;

        if (usageFactorMinus_Euler > usageFactorMax)
        {
            usageFactorMax = usageFactorMinus_Euler;
            zStarOptimal = zStarEuler_and_minus_Lc_dev_2;
        }
        if (usageFactorLc_dev_2 > usageFactorMax)
        {
            usageFactorMax = usageFactorLc_dev_2;
            zStarOptimal = zStarLc_dev_2_and_minus_Lc_dev_2;
        }
        if (usageFactorMinusLc_dev_2 > usageFactorMax)
        {
            zStarOptimal = zStarMinusLc_dev_2_and_minus_Lc_dev_2;
        }

        return zStarOptimal;
    }

    /// <summary>
    /// ComputeZStar reads the four entries by position. The plate side uses sub-criteria 1 to 4 and
    /// the stiffener side uses 5 to 8, matching the sets GetCriteriaResult runs for each side.
    /// </summary>
    public static List<(double A, double B, double C, double D)> GetCoefficients(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext, bool CheckPlateSide)
    {
        if (CheckPlateSide)
        {
            return [ContinuousStiffenerCheckSubCriterion1.GetABCD(evaluationContext),
                ContinuousStiffenerCheckSubCriterion2.GetABCD(evaluationContext),
                ContinuousStiffenerCheckSubCriterion3.GetABCD(evaluationContext),
                ContinuousStiffenerCheckSubCriterion4.GetABCD(evaluationContext)
            ];
        }
        else
        {
            return [ContinuousStiffenerCheckSubCriterion5.GetABCD(evaluationContext),
                ContinuousStiffenerCheckSubCriterion6.GetABCD(evaluationContext),
                ContinuousStiffenerCheckSubCriterion7.GetABCD(evaluationContext),
                ContinuousStiffenerCheckSubCriterion8.GetABCD(evaluationContext)
            ];
        }
    }

    /// <summary>
    /// Compute the value of zStar where the usage factor lines of two criteria intersect
    /// </summary>
    /// <returns>
    /// The value of zStar at the intersection point
    /// </returns>
    public static double ComputeIntersectionPoint(double Ai, double Aj, double Bi, double Bj, double Ci, double Cj)
    {
        // Equating Ai·z + Bi + Ci with Aj·z + Bj + Cj and solving for z gives this; the D terms
        // are not included. Example: Ai=-1, Bi=0, Ci=2 and Aj=1, Bj=0, Cj=1 give z =
        // (0-0+1-2)/(-1-1) = 0.5. Callers skip the call when Ai and Aj are within 1e-6.
        return ((Bj - Bi + Cj - Ci) / (Ai - Aj));
    }
    /// <summary>
    /// Compute the usage factor of a criterion for a given value of zStar
    /// </summary>
    /// <returns>
    /// The usage factor
    /// </returns>
    public static double ComputeUsageFactor(double zStar, double Ai, double Bi, double Ci, double Di)
    {
        // The usage factor is linear in z*. With the first line of the example above and D=0,
        // z*=0.5 gives -0.5+0+2+0 = 1.5, and the second line gives the same value at that point.
        return (Ai * zStar + Bi + Ci + Di);
    }

    #endregion Private Methods
}
