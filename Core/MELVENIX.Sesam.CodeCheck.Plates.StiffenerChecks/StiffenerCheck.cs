/*
 * Runs the stiffener code check and supplies the formulas its criteria call. Check computes
 * independent and dependent cross-section parameters, records them in the evaluation context under
 * fixed names, lets the base rule evaluate the two criteria registered in the constructor, then
 * keeps only the result matching the support condition at both ends. The static helpers read those
 * records back through the Get methods, which throw when a record is absent, so they work only
 * after Check or InitialShearCheck has recorded them. InitialShearCheck can replace both records
 * with the properties of a section whose web is thinned for shear, and later helper calls then see
 * that section.
 */
using System;
using System.Globalization;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection;
using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria;
using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks
{
    public class StiffenerCheck : CodeCheckRule<StiffenerCheckModel, StiffenerLoads>
    {
        private readonly IConditionalCriterionDefinition<StiffenerCheckModel, StiffenerLoads> simpleSupportedStiffenerCheckCriterion;
        private readonly IConditionalCriterionDefinition<StiffenerCheckModel, StiffenerLoads> continuousStiffenerCheckCriterion;

        /// <summary>
        /// INTERNAL USE ONLY
        /// </summary>
        /// <param name="evaluationContext"></param>
        /// <returns></returns>
        public static IndependentCrossSectionParameters GetIndependentProperties(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext)
        {
            // The return value of TryGetObject is ignored and only a null result counts as
            // missing; the key must match the variable name used when recording in Check and
            // InitialShearCheck.
            evaluationContext.TryGetObject("IndependentCrossSectionParameters", out var independentCrossSectionParameters);

            // Needs to exist
            if (independentCrossSectionParameters == null)
            {
                throw new SesamCoreUlsCapacityModelException($"StiffenerCheck.GetIndependentProperties -- Independent cross-section parameters" +
                                                             $" are not available. {RPC201References.Messages.AbortsCurrentCapacityModel}");
            }

            // If another type is stored under this name, the cast throws InvalidCastException
            // instead of the capacity-model exception.
            return (IndependentCrossSectionParameters)independentCrossSectionParameters;
        }

        /// <summary>
        /// INTERNAL USE ONLY
        /// </summary>
        /// <param name="evaluationContext"></param>
        /// <returns></returns>
        public static DependentCrossSectionParameters GetDependentProperties(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext)
        {
            evaluationContext.TryGetObject("DependentCrossSectionParameters", out var dependentCrossSectionParameters);

            // Needs to exist
            if (dependentCrossSectionParameters == null)
            {
                throw new SesamCoreUlsCapacityModelException($"StiffenerCheck.GetDependentProperties -- Dependent cross-section parameters" +
                                                             $" are not available. {RPC201References.Messages.AbortsCurrentCapacityModel}");
            }

            return (DependentCrossSectionParameters)dependentCrossSectionParameters;
        }

        /// <summary>
        /// INTERNAL USE ONLY
        /// </summary>
        /// <param name="evaluationContext"></param>
        /// <returns></returns>
        public static DesignLateralLoadParameters GetDesignLateralLoad(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext)
        {
            // This uses the same lookup as the two getters above; unboxing to the struct throws if
            // a different type is stored under the key.
            evaluationContext.TryGetObject("DesignLateralLoadParameters", out var designLateralLoadParameters);

            // Needs to exist
            if (designLateralLoadParameters == null)
            {
                throw new SesamCoreUlsCapacityModelException($"StiffenerCheck.GetDesignLateralLoad -- Design lateral load parameters" +
                                                             $" are not available. {RPC201References.Messages.AbortsCurrentCapacityModel}");
            }

            return (DesignLateralLoadParameters)designLateralLoadParameters;
        }

        /// <summary>
        /// INTERNAL USE ONLY
        /// </summary>
        public StiffenerCheck()
        {
            Reference = "MELVENIX Rules for plate buckling, RP-C201, chapter 6.";
            Description = "Code check for stiffeners";
            RuleId = "StiffenerCheck";

            // DefineCriterion registers each criterion with the rule so that base.Check evaluates
            // it; Check later drops whichever result does not match the support type.
            simpleSupportedStiffenerCheckCriterion = DefineCriterion<SimpleSupportedStiffenerCheckCriterion>();
            continuousStiffenerCheckCriterion = DefineCriterion<ContinuousStiffenerCheckCriterion>();
        }

        /// <summary>
        /// INTERNAL USE ONLY
        /// Evaluation of the rule definitions defined above
        /// </summary>
        /// <param name="evaluationContext"></param>
        /// <returns></returns>
        public override RuleCheckResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext)
        {
            // Input variables
            var stiffenerCapacityModel = evaluationContext.Model;

            // Cross-section properties
            var stiffenerJsonRepresentation = stiffenerCapacityModel.Section;
            // The independent parameters come from the model's own Section and GeneralSection;
            // InitialShearCheck may later replace them using a thinned web.
            var independentProperties = CrossSectionCalculations.ComputeIndependentCrossSectionParametersFromCapacityModel(stiffenerCapacityModel,
                stiffenerJsonRepresentation, stiffenerCapacityModel.GeneralSection);

            evaluationContext.RecordVariableValue(VariableDefinition
                .DefineTypedVariable<IndependentCrossSectionParameters>("IndependentCrossSectionParameters",
                    "The independent cross-section parameters which define the cross-section"), independentProperties);

            // The dependent parameters are derived from the independent set just computed, plus
            // the model and loads, so they are recorded after it.
            evaluationContext.RecordVariableValue(VariableDefinition
                .DefineTypedVariable<DependentCrossSectionParameters>("DependentCrossSectionParameters",
                        "The dependent cross-section parameters computed from the independent cross-section parameters which define the cross-section"),
                    CrossSectionCalculations.ComputeDependentCrossSectionParametersFromJsonRepresentation(independentProperties, 
                        evaluationContext.Model, evaluationContext.Loads, stiffenerCapacityModel.GeneralSection));

            // Stiffener check
            var ruleCheckResult = base.Check(evaluationContext);

            // Ess13920: Filter out check criteria results for the cases where both boundary conditions are snipped.
            // Ess17628: Filter out check criteria results for the other cases where both boundary conditions are continious.
            if (ruleCheckResult.CriteriaResults != null)
            {
                // Both flags test the first and third cross-section support types. When the two
                // ends differ, neither flag is set, every result is removed and an empty array is
                // left.
                var isBothPartsSniped = stiffenerCapacityModel.FirstCrossSectionSupportType
                                        == StiffenerCheckModel.StiffenerBoundaryConditionOption.Sniped &&
                                        stiffenerCapacityModel.ThirdCrossSectionSupportType
                                        == StiffenerCheckModel.StiffenerBoundaryConditionOption.Sniped;

                var isBothPartsContinuous = stiffenerCapacityModel.FirstCrossSectionSupportType
                                            == StiffenerCheckModel.StiffenerBoundaryConditionOption.Continuous &&
                                            stiffenerCapacityModel.ThirdCrossSectionSupportType
                                            == StiffenerCheckModel.StiffenerBoundaryConditionOption.Continuous;

                var filteredCriterionResults = new List<CriterionResult>();

                // A result survives only when its id is one of the two criterion ids and the
                // matching flag is true; results with null or other ids are always dropped.
                // Example: Sniped at both ends keeps only SimpleSupportedStiffenerCheckCriterion.
                foreach (var ruleCheckResultCriteriaResult in ruleCheckResult.CriteriaResults)
                {
                    if (ruleCheckResultCriteriaResult.CriterionId != null)
                    {
                        if (ruleCheckResultCriteriaResult.CriterionId == "SimpleSupportedStiffenerCheckCriterion" && isBothPartsSniped)
                        {
                            filteredCriterionResults.Add(ruleCheckResultCriteriaResult);
                        }
                        else if (ruleCheckResultCriteriaResult.CriterionId == "ContinuousStiffenerCheckCriterion" && isBothPartsContinuous)
                        {
                            filteredCriterionResults.Add(ruleCheckResultCriteriaResult);
                        }
                    }
                }

                // The filtered array replaces the original one; when CriteriaResults was null it
                // stays null.
                ruleCheckResult.CriteriaResults = filteredCriterionResults.ToArray();
            }

            return ruleCheckResult;
        }

        public static void InitialShearCheck(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext,
            string criterionClass)
        {
            // Utilisation is design shear force over design shear resistance. For example, 60
            // against 100 gives 0.6, which reaches the 0.5 limit and, with web shear correction
            // On, triggers the web reduction below.
            var stiffenerShearCheckVariables = StiffenerShearCheck(evaluationContext);
            var shearUtilisation = stiffenerShearCheckVariables.DesignShearForce / stiffenerShearCheckVariables.DesignShearResistance;
            var independentProperties = StiffenerCheck.GetIndependentProperties(evaluationContext);

            if (shearUtilisation >= 0.5)
            {
                if (evaluationContext.Model.WebShearCorrection == StiffenerCheckModel.WebShearCorrectionOption.On)
                {
                    // The reduced web thickness is computed from force, resistance and current
                    // thickness. Values at or below 1e-08 abort the capacity model before any
                    // record is changed.
                    var webThickness = UtilityStiffenerFormulas.StiffenerWebShearReduction(stiffenerShearCheckVariables.DesignShearForce,
                        stiffenerShearCheckVariables.DesignShearResistance, independentProperties.WebThickness);

                    if (webThickness <= 1e-08)
                    {
                        throw new SesamCoreUlsCapacityModelException(
                            $"{criterionClass.Trim().ToString(CultureInfo.InvariantCulture)}" +
                            $"StiffenerCheck.InitialShearCheck -- The web thickness has been reduced to a negative, or zero value, " +
                            $"WebThickness = {webThickness.ToString(CultureInfo.InvariantCulture)}" +
                            $"{RPC201References.Messages.AbortsCurrentCapacityModelB}" +
                            $" Invoked from criterion: {criterionClass.Trim().ToString(CultureInfo.InvariantCulture)}");
                    }

                    // The thinned thickness is written into the object returned by
                    // ObjectCloner.Clone rather than into Model.Section. The general section
                    // parameters are then rebuilt from that object, so both cross-section records
                    // describe the reduced web.
                    var newSectionJsonRepresentation = ObjectCloner
                        .Clone(evaluationContext.Model.Section);


                    newSectionJsonRepresentation.WebThickness = webThickness;
                    newSectionJsonRepresentation.Width = webThickness;
                    var generalSection =
                        CommonSectionMethods.GetSectionGeneralParameters(CommonSectionMethods
                            .ComputeGeneralSectionParameters(newSectionJsonRepresentation,
                                evaluationContext.Model.SectionType).GetGeneralSection());

                    independentProperties = CrossSectionCalculations.ComputeIndependentCrossSectionParametersFromCapacityModel(
                        evaluationContext.Model, newSectionJsonRepresentation, generalSection);

                    // These are recorded under the same names the Get methods read, so later
                    // criterion code uses the reduced section; the early return skips the fallback
                    // below.
                    evaluationContext.RecordVariableValue(VariableDefinition
                        .DefineTypedVariable<IndependentCrossSectionParameters>("IndependentCrossSectionParameters",
                            "The independent cross-section parameters which define the cross-section"), independentProperties);

                    evaluationContext.RecordVariableValue(VariableDefinition
                            .DefineTypedVariable<DependentCrossSectionParameters>("DependentCrossSectionParameters",
                                "The dependent cross-section parameters computed from the independent cross-section parameters which define the cross-section"),
                        CrossSectionCalculations.ComputeDependentCrossSectionParametersFromJsonRepresentation(independentProperties,
                            evaluationContext.Model, evaluationContext.Loads, generalSection));

                    return;
                }
            }

            // This is reached when utilisation is below 0.5 or the correction is Off. It records
            // the unreduced properties only if one of the two records is missing, and leaves
            // existing records untouched.
            if (!evaluationContext.HasVariableRecord("IndependentCrossSectionParameters") ||
                !evaluationContext.HasVariableRecord("DependentCrossSectionParameters"))
            {
                evaluationContext.RecordVariableValue(VariableDefinition
                    .DefineTypedVariable<IndependentCrossSectionParameters>("IndependentCrossSectionParameters",
                        "The independent cross-section parameters which define the cross-section"), independentProperties);

                evaluationContext.RecordVariableValue(VariableDefinition
                        .DefineTypedVariable<DependentCrossSectionParameters>("DependentCrossSectionParameters",
                            "The dependent cross-section parameters computed from the independent cross-section parameters which define the cross-section"),
                    CrossSectionCalculations.ComputeDependentCrossSectionParametersFromJsonRepresentation(independentProperties,
                        evaluationContext.Model, evaluationContext.Loads, evaluationContext.Model.GeneralSection));
            }
        }

        /// <summary>
        /// Returns slenderness and torsional buckling strength for a given buckling length.
        /// Stresses and plate geometry are averaged over the two sides, and a von Mises equivalent
        /// stress sets how much the plate still restrains the web. The elastic torsional strength
        /// from CrossSectionCalculations is then turned into a design strength with a reduction
        /// curve.
        /// </summary>
        public static TorsionalBucklingParameters StiffenerTorsionalBucklingMethod(
            EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext,
            IndependentCrossSectionParameters independentParameters, double fractionLength)
        {
            // Loads
            var stiffenerLoads = evaluationContext.Loads;
            // SigmaXSd must hold at least two entries; the mean of the first two is used.
            var sigmaX1Sd = stiffenerLoads.SigmaXSd[0];
            var sigmaX2Sd = stiffenerLoads.SigmaXSd[1];
            var sigmaXSd = 0.5 * (sigmaX1Sd + sigmaX2Sd);
            var sigmaYSd = stiffenerLoads.SigmaYSd;
            var tauSd = stiffenerLoads.TauSd;

            // Geometry 
            var stiffenerCapacityModel = evaluationContext.Model;
            var s1Geometry = stiffenerCapacityModel.PlateGeometry.S1;
            var s2Geometry = stiffenerCapacityModel.PlateGeometry.S2;
            var sGeometry = 0.5 * (s1Geometry + s2Geometry);
            var stiffenerLength = stiffenerCapacityModel.StiffenerLength;
            var t1Geometry = stiffenerCapacityModel.PlateGeometry.T1;
            var t2Geometry = stiffenerCapacityModel.PlateGeometry.T2;
            var tGeometry = 0.5 * (t1Geometry + t2Geometry);
            // x is average plate thickness over average spacing, for example 10 / 800 = 0.0125;
            // the three elastic plate buckling stresses below scale with E times its square.
            var x = tGeometry / sGeometry;

            // Section properties
            var sectionType = independentParameters.CrossSectionType;
            var iOrHSectionType = independentParameters.IorHSectionType;
            var flangeThickness = independentParameters.FlangeThickness;
            var webThickness = independentParameters.WebThickness;
            var webHeight = independentParameters.WebHeight;

            // Section sizes come from independentParameters, while It, InertiaMomentY and the
            // areas come from the record in the context; the two sets can differ if the caller
            // passes parameters other than the recorded ones.
            var independentCrossSectionProperties = GetIndependentProperties(evaluationContext);

            // Section properties
            var It = independentCrossSectionProperties.It;
            var inertiaMomentY = independentCrossSectionProperties.InertiaMomentY;
            var areaFlange = independentCrossSectionProperties.AreaFlange;
            var areaWeb = independentCrossSectionProperties.AreaWeb;

            // Material
            var E = stiffenerCapacityModel.Material.E;
            var fy = stiffenerCapacityModel.Material.fy;
            var Gmat = stiffenerCapacityModel.Material.G;

            // Buckling
            var mTorsion = 2 - sGeometry / stiffenerLength;
            var nxTorsion = 3.62 * E * Math.Pow(x, 2);
            var nyTorsion = 0.9 * E * Math.Pow(x, 2);
            var tauTorsion = 5 * E * Math.Pow(x, 2);

            // Negative forces are assumed to be irrelevant for buckling.
            if (sigmaXSd < 0)
            {
                sigmaXSd = 0;
            }

            if (sigmaYSd < 0)
            {
                sigmaYSd = 0;
            }

            // This is the von Mises equivalent of the clamped plate stresses, and tauSd enters
            // squared, so its sign does not matter on this line. The result is zero only when all
            // three stresses are zero, which leaves t2 at 0.
            var sigmaE =
                Math.Sqrt(Math.Pow(sigmaXSd, 2) + Math.Pow(sigmaYSd, 2) - sigmaXSd * sigmaYSd + 3 * Math.Pow(tauSd, 2));

            var t2 = 0.0;

            if (sigmaE > 0)
            {
                var z2 = Math.Pow(sigmaXSd / nxTorsion, mTorsion) + Math.Pow(sigmaYSd / nyTorsion, mTorsion) + Math.Pow(tauSd / tauTorsion, mTorsion);
                var sigmaXi = fy / sigmaE * Math.Pow(z2, 1 / mTorsion);
                var sigmaE1 = fy / Math.Sqrt(1 + Math.Pow(sigmaXi, 2));
                // sigmaE1 = fy / sqrt(1 + sigmaXi²) acts as a reduced equivalent strength, so t2
                // is the plate's utilisation. Capping it at 1 keeps 1 - t2 non-negative, so the
                // square root in r2 stays real.
                t2 = Math.Min(sigmaE / sigmaE1, 1);
            }

            // r2 compares web height to spacing, times the cube of plate-to-web thickness; a fully
            // used plate (t2 = 1) sets r2 to 0.
            var r2 = webHeight / sGeometry * Math.Pow(tGeometry / webThickness, 3) * Math.Sqrt(1 - t2);
            // r3 runs from 1 when r2 = 0 (0.2 / 0.2) towards 3 as r2 grows; for example, r2 = 0.2
            // gives 0.8 / 0.4 = 2.
            var r3 = (3 * r2 + 0.2) / (r2 + 0.2);
            var sectionIPo = independentCrossSectionProperties.Ipo;
            var hs = independentCrossSectionProperties.Hs;

            // The requested buckling length is clipped to the stiffener length, so the 0.4·L and
            // 0.8·L callers pass through unchanged while longer inputs use L.
            var fractionLengthMin = Math.Min(fractionLength, stiffenerLength);
            var sigmaET = CrossSectionCalculations.ComputeTorsionalElasticBucklingStrength(sectionType, iOrHSectionType, E, Gmat, r3, 
                inertiaMomentY, It, sectionIPo, areaFlange, flangeThickness, areaWeb, webHeight, webThickness, hs,
                fractionLengthMin);

            // A very large elastic torsional strength drives lambdaT toward 0 and so gives the
            // full yield stress below.
            var lambdaT = Math.Sqrt(fy / sigmaET);

            var nue = 0.35 * (lambdaT - 0.6);

            double torsionalBucklingStrength;

            // Up to a slenderness of 0.6 the full yield stress applies. Above it, lambdaT = 1
            // gives nue = 0.14, omega = 2.14 and (2.14 - sqrt(0.5796)) / 2 ≈ 0.689, so the
            // strength is about 0.689·fy.
            if (lambdaT > 0.6)
            {
                var omega = 1 + nue + Math.Pow(lambdaT, 2);
                torsionalBucklingStrength = (omega - Math.Sqrt(Math.Pow(omega, 2) - 4 * Math.Pow(lambdaT, 2))) / (2 * Math.Pow(lambdaT, 2)) * fy;
            }
            else
            {
                torsionalBucklingStrength = fy;
            }

            var parameters = new TorsionalBucklingParameters(lambdaT, torsionalBucklingStrength);

            return parameters;
        }

        /// <summary>
        /// Characteristic buckling strengths for the plate side (yield stress with edge distance
        /// e1) and the stiffener side (torsional strength with e2), both at the same effective
        /// length l0. fractionLength only affects the torsional step; l0 comes from the full
        /// stiffener length.
        /// </summary>
        private static StiffenerBucklingStrengthResults StiffenerBucklingStrengthMethod(
            EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext,
            IndependentCrossSectionParameters independentParameters, double fractionLength
        )
        {
            // Flattening some variables
            var stiffenerCheckModel = evaluationContext.Model;
            var stiffenerLoads = evaluationContext.Loads;

            var dependentProperties = GetDependentProperties(evaluationContext);

            var dependentPropertiesEffectiveInfI = dependentProperties.InertiaMomentY;
            var effectivePropertiesAreaEff = dependentProperties.EffectiveAreaCombinedCrossSection;
            var modulusResult = CombinedCrossSectionComputer.GetSectionModuliDistances(dependentProperties);
            var e1 = modulusResult.EdgeModulusE1;
            var e2 = modulusResult.EdgeModulusE2;

            var s1Geometry = stiffenerCheckModel.PlateGeometry.S1;
            var s2Geometry = stiffenerCheckModel.PlateGeometry.S2;
            var sGeometry = 0.5 * (s1Geometry + s2Geometry);
            var lGeometry = stiffenerCheckModel.StiffenerLength;
            var stiffenerSupport = StiffenerCheckModel.GetSupportType(stiffenerCheckModel);

            var E = stiffenerCheckModel.Material.E;
            var fy = stiffenerCheckModel.Material.fy;
            var gammaM = stiffenerCheckModel.Material.GammaM;

            var psd = stiffenerLoads.Psd;
            // Radius of gyration of the combined effective section, sqrt(I / A).
            var nevnt = Math.Sqrt(dependentPropertiesEffectiveInfI / effectivePropertiesAreaEff);
            var sigmaRd1 = fy;

            var torsionalBuckling = StiffenerTorsionalBucklingMethod(evaluationContext,
                independentParameters, fractionLength);
            double sigmaTors;

            // The torsional result replaces fy only when its ReducedTorsionalStrength exceeds 0.6;
            // otherwise the stiffener side also uses fy.
            if (torsionalBuckling.ReducedTorsionalStrength > 0.6)
            {
                sigmaTors = torsionalBuckling.StiffenerTorsionalBuckling;
            }
            else
            {
                sigmaTors = fy;
            }

            var resultModulusI = CombinedCrossSectionComputer.GetSectionModuli(dependentProperties);

            var sectionModuli = resultModulusI.SectionModulusI;
            var sectionModuliAbs = Math.Min(resultModulusI.SectionModulusAbsoluteI, sectionModuli);
            // mStar is the moment capacity per unit width used to scale the lateral pressure; it
            // uses the smaller of the two section moduli.
            var mStar = 12 * sectionModuliAbs * fy / (Math.Pow(lGeometry, 2) * sGeometry * gammaM);
            const double xParSnip = 1.0;
            double l0;

            if (stiffenerSupport == StiffenerCheckModel.StiffenerBoundaryConditionOption.Sniped)
            {
                l0 = xParSnip * lGeometry;
            }
            else if (stiffenerSupport == StiffenerCheckModel.StiffenerBoundaryConditionOption.Continuous)
            {
                // Continuous supports shorten the effective length under lateral pressure: psd =
                // 0.5·mStar gives l0 = L·(1 - 0.25) = 0.75·L. Support types other than Sniped and
                // Continuous stop the method with ArgumentException.
                l0 = lGeometry * (1 - 0.5 * Math.Abs(psd / mStar));
            }
            else
            {
                throw new ArgumentException(
                    $"StiffenerCheck.StiffenerBucklingStrengthMethod -- " +
                    $"Stiffener boundary condition not available");
            }

            var kSigma1 = sigmaRd1;
            // Both calls share E, nevnt and l0 and differ only in reference stress and edge
            // distance.
            var fk1PlatSide = StiffenerCharacteristicBucklingStrength.ComputeLambdaAndFk(E, kSigma1, nevnt, e1, l0, out var fac1PlatSide);

            var kSigma = sigmaTors;
            var fk1StiffenerSide = StiffenerCharacteristicBucklingStrength.ComputeLambdaAndFk(E, kSigma, nevnt, e2, l0, out var fac1StiffenerSide);

            return new StiffenerBucklingStrengthResults(fk1PlatSide, fk1StiffenerSide, kSigma1, kSigma);
        }

        /// <summary>
        /// Builds design lateral line loads from pressure, end moments and transverse stress, then
        /// picks which side governs the column check.
        /// </summary>
        public static DesignLateralLoadParameters ComputeDesignLateralLoad(IndependentCrossSectionParameters independentCrossSectionProperties,
            DependentCrossSectionParameters dependentCrossSectionProperties, StiffenerCheckModel stiffenerCheckModel, StiffenerLoads stiffenerLoads)
        {
            // Stiffener loads from input
            var pdir = stiffenerLoads.Pdir;
            var bendingMomentAboutNeutralAxis = stiffenerLoads.MomentsAboutNeutralAxis;

            // Stiffener geometries from capacity model
            var E = stiffenerCheckModel.Material.E;
            var fy = stiffenerCheckModel.Material.fy;
            var tAve = 0.5 * (stiffenerCheckModel.PlateGeometry.T1 + stiffenerCheckModel.PlateGeometry.T2);
            var sAve = 0.5 * (stiffenerCheckModel.PlateGeometry.S1 + stiffenerCheckModel.PlateGeometry.S2);
            var lWid = stiffenerCheckModel.StiffenerLength;
            
            // Support types
            var stiffenerSupport = StiffenerCheckModel.GetSupportType(stiffenerCheckModel);

            // Effective column, qe: sniped (Panel strength to lateral pressures)
            var EM = 8.9;
            // EM stays at 8.9 for Sniped and any other support type; only Continuous raises it to
            // 13.3.
            if (stiffenerSupport == StiffenerCheckModel.StiffenerBoundaryConditionOption.Continuous)
            {
                // Effective column, qe: continuous (Panel strength to lateral pressures)
                // formelverk ess13043 ver1.1
                EM = 13.3;
            }

            var isp = independentCrossSectionProperties.Isp;

            // alphaFactor grows with stiffener inertia relative to the plate bending term t³·s;
            // with isp = 0 it is 2·(1 + 1) = 4.
            var alphaFactor = 2 * (1 + Math.Sqrt(1 + 10.9 * isp / (Math.Pow(tAve, 3) * sAve)));
            // qe uses the absolute section modulus. qFe below is set equal to it, so the
            // plate-side and stiffener-side q1 values come out the same.
            var qe = CombinedCrossSectionComputer.GetSectionModuli(dependentCrossSectionProperties).SectionModulusAbsoluteI * fy * EM / (alphaFactor * E * Math.Pow(tAve, 2) * sAve);

            // Calculate design lateral load
            var qFe = qe;
            var sigmaY1Sd = stiffenerLoads.SigmaY1Sd;
            var sigmaY2Sd = stiffenerLoads.SigmaY2Sd;

            // sigmaY1Sd must be the larger transverse stress, otherwise the capacity model aborts;
            // equal values pass with psi = 1.
            if (sigmaY1Sd < sigmaY2Sd)
            {
                throw new SesamCoreUlsCapacityModelException(
                    $"StiffenerCheck.ComputeDesignLateralLoad -- sigmaY1Sd = {sigmaY1Sd.ToString(CultureInfo.InvariantCulture)} is expected to be larger than sigmaY2Sd = {sigmaY2Sd.ToString(CultureInfo.InvariantCulture)}");
            }

            var q1StiffenerSide = 0.0;
            var q1PlateSide = 0.0;

            // Ultiamte limit design against torsion includes only net prescribed internal pressure
            var isLimitQdirTorsionPlateSide = true;
            var isLimitQdirTorsionStiffenerSide = true;

            const double tol = 0.000001;

            // When sigmaY1Sd is at or below the tolerance, the q1 values stay zero and both flags
            // stay true, so both q0 values stay zero. Example: sigmaY1Sd = 100 and sigmaY2Sd = 50
            // give psi = 0.5, factor 0.8 and q1 = 80·qe.
            if (!(sigmaY1Sd <= tol))
            {
                var psi = sigmaY2Sd / sigmaY1Sd;

                if (psi > -1.5)
                {
                    q1StiffenerSide = (0.6 + 0.4 * psi) * qe * sigmaY1Sd;
                    q1PlateSide = (0.6 + 0.4 * psi) * qFe * sigmaY1Sd;

                    // Each flag becomes false once a q1 value is nonzero; since both q1 values are
                    // equal, both flags agree.
                    isLimitQdirTorsionPlateSide = Math.Abs(q1StiffenerSide) <= 0.0;
                    isLimitQdirTorsionStiffenerSide = Math.Abs(q1PlateSide) <= 0.0;
                }
            }

            var qdir = pdir * sAve;
            // The line load comes from the end moments relative to the midspan moment: moments 10,
            // 4 and 6 with L = 2 give (8 - 4)·8 / 4 = 8. MomentsAboutNeutralAxis needs three
            // entries.
            var qFE1 = (0.5 * (bendingMomentAboutNeutralAxis[0] + bendingMomentAboutNeutralAxis[2]) - bendingMomentAboutNeutralAxis[1]) * 8 / Math.Pow(lWid, 2);
            var qStar = qdir + qFE1;

            var q0PlateSide = 0.0;
            if (!isLimitQdirTorsionStiffenerSide)
            {
                // The plate-side q0 is positive and the stiffener-side q0 negative, each being its
                // q1 scaled by mean spacing.
                q0PlateSide = q1PlateSide * sAve;
            }

            var q0StiffenerSide = 0.0;
            if (!isLimitQdirTorsionPlateSide)
            {
                q0StiffenerSide = -q1StiffenerSide * sAve;
            }

            double qSdPlateSide, qSdStiffenerSide;
            ColumnCheckSideOption columnCheckSide;

            // Check which side is most critical
            if (Math.Max(Math.Abs(q0PlateSide), Math.Abs(q0StiffenerSide)) > Math.Abs(qStar))
            {
                qSdPlateSide = qdir + qFE1 + Math.Abs(q0PlateSide);
                qSdStiffenerSide = qdir + qFE1 - Math.Abs(q0StiffenerSide);
                columnCheckSide = ColumnCheckSideOption.BothSides;
            }
            else if (qStar >= 0.0)
            {
                qSdPlateSide = qdir + qFE1 + Math.Abs(q0PlateSide);
                qSdStiffenerSide = 0.0;
                columnCheckSide = ColumnCheckSideOption.PlateSide;
            }
            else
            {
                qSdPlateSide = 0.0;
                qSdStiffenerSide = qdir + qFE1 - Math.Abs(q0StiffenerSide);
                columnCheckSide = ColumnCheckSideOption.StiffenerSide;
            }

            var parameters = new DesignLateralLoadParameters(qdir, qFE1, q0PlateSide,
                q0StiffenerSide, qSdPlateSide, qSdStiffenerSide, columnCheckSide);

            return parameters;
        }

        /// <summary>
        /// Euler column criterion: utilisation is the axial design force over the Euler load NE
        /// from ResistanceParametersStiffeners.
        /// </summary>
        public class StiffenerCheckEulerCriterion : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
        {
            public StiffenerCheckEulerCriterion()
            {
                // initial invalid reference
                Reference = "InvalidReference";
            }

            public override CriterionResult Check(
                EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext)
            {
                return new CriterionResult(this,
                    new Utilization(Formula(evaluationContext), 1, this,
                        evaluationContext.Model.CapacityModelId));
            }

            public static double Formula(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
            {
                // Each call to Formula recomputes all resistance parameters, including three
                // buckling-strength runs, to obtain NE.
                var resistanceParameters = ResistanceParametersStiffeners(c);
                var nsd = c.Loads.Nsd;
                var nE = resistanceParameters.NE;

                // Example: Nsd = 500 and NE = 2000 give a utilisation of 0.25.
                var utilization = nsd / nE;

                return utilization;
            }
        }

        /// <summary>
        /// The design shear resistance of the stiffened panel is the smallest of yield-based shear,
        /// critical plate-panel shear between stiffeners and a stiffened-panel value; the
        /// candidates are returned alongside it.
        /// </summary>
        public static ResistanceStiffenedPanelShearStress
            ResistanceStiffenedPanelToShear(StiffenerCheckModel stiffenerCheckModel,
                IndependentCrossSectionParameters independentProperties)
        {
            // Flatten
            var E = stiffenerCheckModel.Material.E;
            var gammaM = stiffenerCheckModel.Material.GammaM;
            var fy = stiffenerCheckModel.Material.fy;

            var tAve = 0.5 * (stiffenerCheckModel.PlateGeometry.T1 + stiffenerCheckModel.PlateGeometry.T2);
            var sAve = 0.5 *
                (stiffenerCheckModel.PlateGeometry.S1 + stiffenerCheckModel.PlateGeometry.S2);
            var lWid = stiffenerCheckModel.StiffenerLength;

            // Shear yield design stress is fy / (√3·γM); fy = 355 and γM = 1.15 give about 178.
            var tauRdY = fy / (Math.Sqrt(3) * gammaM);

            var iP = independentProperties.Isp;

            const double kGirder = 10.9;
            // The plate-bending reference inertia is t³·s / 10.9; t = 10 and s = 800 give 800000 /
            // 10.9 ≈ 73394.
            var ipImax = Math.Pow(tAve, 3) * sAve / kGirder;
            var tauCRPl = StiffenerStresses.CriticalShearStressPlatePanelBetweenStiffeners(stiffenerCheckModel) / gammaM;
            var iEta = ipImax * Math.Pow(iP, 3);
            // tauRdPl grows with the fourth root of iEta and falls with spacing, thickness and the
            // square of the length.
            var tauRdPl = 36 * E / (sAve * tAve * Math.Pow(lWid, 2)) * Math.Pow(iEta, 1 / 4.0) / gammaM;

            // Ess12159: Fix
            var tauRd = (new List<double> { tauRdY, tauCRPl, tauRdPl, tauRdY }).Min();

            return new ResistanceStiffenedPanelShearStress(tauRd, tauCRPl, tauRdPl, tauRdY);
        }

        /// <summary>
        /// Gathers the stiffener resistances the criteria use: area-based and modulus-based design
        /// strengths from buckling strengths at full, 0.4 and 0.8 of the stiffener length, plus the
        /// Euler load NE.
        /// </summary>
        public static StiffenerResistanceParameters ResistanceParametersStiffeners(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext)
        {
            // Flatten
            var stiffenerCheckModel = evaluationContext.Model;
            var stiffenerLoads = evaluationContext.Loads;

            var fy = stiffenerCheckModel.Material.fy;
            var gammaM = stiffenerCheckModel.Material.GammaM;
            var e = stiffenerCheckModel.Material.E;
            var lgeom = stiffenerCheckModel.StiffenerLength;

            var s1Geometry = stiffenerCheckModel.PlateGeometry.S1;
            var s2Geometry = stiffenerCheckModel.PlateGeometry.S2;
            var sGeometry = 0.5 * (s1Geometry + s2Geometry);
            var stiffenerSupport = StiffenerCheckModel.GetSupportType(stiffenerCheckModel);

            var psd = stiffenerLoads.Psd;

            var dependentCrossSectionProperties = GetDependentProperties(evaluationContext);
            var independentCrossSectionProperties = GetIndependentProperties(evaluationContext);

            var ieff = dependentCrossSectionProperties.EffectiveAreaCombinedCrossSection;

            // Ess13079 EGenskap man-effg_3_tillegg Beolastet stiver med hensyn til minste E, E1 Ess10133
            var dependentPropertiesEffectiveInfI = dependentCrossSectionProperties.InertiaMomentY;
            var modulusResult = CombinedCrossSectionComputer.GetSectionModuli(dependentCrossSectionProperties);
            var u1 = modulusResult.SectionModulusI;
            var u2 = modulusResult.SectionModulusAbsoluteI;
            // The smaller of the two moduli feeds mStar, matching the choice made in
            // StiffenerBucklingStrengthMethod.
            var uMinNonField = Math.Min(u1, u2);

            // Stiffener strength section modules varing from 0.0 <= x <= 1.0
            // Plate side stiffener first (ess13079), where interaction formula takes care of stiffener side
            var resultFkPlateStiffener = StiffenerCheck.StiffenerBucklingStrengthMethod(evaluationContext,
                independentCrossSectionProperties, lgeom);

            // From the full-length run, plate-side and stiffener-side buckling strengths are each
            // turned into a resistance by dividing by γM and multiplying by the effective area.
            var fkd1PlatSide = resultFkPlateStiffener.FkPlateSide;
            var fkd1Stiffener = resultFkPlateStiffener.FkStiffenerSide;
            // fd1PlatSide uses the plain yield stress, not a buckling strength.
            var fd1PlatSide = fy / gammaM * ieff;
            var mRdPlatStiffenSide1 = fkd1Stiffener / gammaM * ieff;
            var mRdPlatStiffenSide = fkd1PlatSide / gammaM * ieff;

            // My4Float key
            // Reduce geometrical length when loading - beam - keys are satisfied along stiffener length.
            // Such that my4Float is varing from 0.0 <= x <= 1.0: (1.0-0.6)=0.4
            var resultFkStiffenerSideStep = StiffenerCheck.StiffenerBucklingStrengthMethod(evaluationContext,
                independentCrossSectionProperties, 0.4 * lgeom);

            // From the 0.4·L and 0.8·L runs only FrStiffenerSide is taken, each multiplied by the
            // absolute modulus u2 and divided by γM.
            var fr2Stiffener = resultFkStiffenerSideStep.FrStiffenerSide;
            var mRdStiffFloat = u2 * fr2Stiffener / gammaM;

            // My8 key
            var resultFkStiffenerSide = StiffenerCheck.StiffenerBucklingStrengthMethod(evaluationContext,
                independentCrossSectionProperties, 0.8 * lgeom);

            var fr2 = resultFkStiffenerSide.FrStiffenerSide;
            var mRdStiffFloat2 = u2 * fr2 / gammaM;

            // These are yield moments for the two fibres: modulus times fy / γM.
            var fd2 = u2 * fy / gammaM;
            var fd1 = u1 * fy / gammaM;

            // Euler
            const double xParEuler = 1.00;
            var mStar = 12 * uMinNonField * fy / (Math.Pow(lgeom, 2) * sGeometry * gammaM);
            var l0 = xParEuler * lgeom;

            if (stiffenerSupport == StiffenerCheckModel.StiffenerBoundaryConditionOption.Continuous)
            {
                // This is the same effective-length reduction as in
                // StiffenerBucklingStrengthMethod; Sniped and other types keep l0 = L.
                l0 = lgeom * (1 - 0.5 * Math.Abs(psd / mStar));
            }

            // The Euler load is π²EI / l0². Halving l0 quadruples NE, and l0 = 0.75·L raises it
            // about 1.78 times over l0 = L.
            var NE = Math.Pow(Math.PI, 2) * e * dependentPropertiesEffectiveInfI / Math.Pow(l0, 2);

            // Ultimate design lateral pressure resistance
            var parameters = new StiffenerResistanceParameters(fd1PlatSide, mRdPlatStiffenSide1, mRdPlatStiffenSide, mRdStiffFloat,
                mRdStiffFloat2, fd2, fd1, NE);

            return parameters;
        }

        /// <summary>
        /// Compares the end shear on the stiffener, pressure times loaded area, with the shear-area
        /// yield resistance; InitialShearCheck uses the ratio of the two.
        /// </summary>
        public static StiffenerShearCheckParameters StiffenerShearCheck(EvaluationContext<StiffenerCheckModel, StiffenerLoads> evaluationContext)
        {
            // Flatten
            var independentStiffenerProperties = GetIndependentProperties(evaluationContext);
            var stiffenerCheckModel = evaluationContext.Model;
            var stiffenerLoads = evaluationContext.Loads;

            var materialProperties = stiffenerCheckModel.Material;

            var sAve = 0.5 * (stiffenerCheckModel.PlateGeometry.S1 + stiffenerCheckModel.PlateGeometry.S2);

            var designShearResistance = independentStiffenerProperties.ShearAreaZ *
                                        materialProperties.fy / (materialProperties.GammaM * Math.Sqrt(3));

            // The pressure sign is ignored: psd = 0.01, L = 4000 and mean spacing 800 give 32000.
            var designShearForce = Math.Abs(stiffenerLoads.Psd) * stiffenerCheckModel.StiffenerLength *
                                   sAve;

            var parameters = new StiffenerShearCheckParameters(designShearForce, designShearResistance);

            return parameters;
        }
    }
}
