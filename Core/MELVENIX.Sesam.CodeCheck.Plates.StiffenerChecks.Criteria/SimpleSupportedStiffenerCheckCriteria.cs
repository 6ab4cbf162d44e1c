/*
 * Evaluates a simply supported stiffener as an equivalent beam-column by combining
 * interaction-formula usages, local flange and web slenderness checks and a lateral-load shear
 * check into criterion results. Each sub-criterion's Formula reads loads and model data from the
 * EvaluationContext and fetches resistances from StiffenerCheck helpers, then reports the value
 * against a limit through Utilization. Parent criteria get their sub-criteria through Use<T>() in
 * their constructors and call Check on them, either taking the larger usage or passing a value on.
 * A shared abstract base registers the named scalar and array variables that stiffener criteria
 * expose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection;
using MELVENIX.Sesam.CodeCheck.Plates.StiffenerGirderLocalBuckling;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria;

/// <summary>
/// Holds the stiffener beam-column sub-criteria for its subclasses and lists the equation
/// references they cover, grouped by plate side, stiffener side and other checks.
/// </summary>
public abstract class SimpleSupportedStiffenerCheckCriterionDefinition : StiffenerCheckCriterionScalarVariableDefinition
{

    /// <summary>
    /// Field numbers do not follow the class suffixes: criterion5 holds the shear sub-criterion,
    /// criterion6 and criterion7 the plate-resistance ones, and criterion9 and criterion10 the
    /// local-buckling ones.
    /// </summary>
    private protected readonly SimpleSupportedStiffenerCheckSubCriterion1 criterion1;
    private protected readonly SimpleSupportedStiffenerCheckSubCriterion11 criterion11;
    private protected readonly SimpleSupportedStiffenerCheckSubCriterion2 criterion2;
    private protected readonly SimpleSupportedStiffenerCheckSubCriterion3 criterion3;
    private protected readonly SimpleSupportedStiffenerCheckSubCriterion4 criterion4;
    private protected readonly SimpleSupportedStiffenerCheckSubCriterion12 criterion12;
    private protected readonly SimpleSupportedStiffenerCheckSubCriterion13 criterion13;
    private protected readonly PlateResistanceBetweenStiffenersCriterionSubCriterion1 criterion6;
    private protected readonly PlateResistanceBetweenStiffenersCriterionSubCriterion2 criterion7;
    private protected readonly StiffenerShearCheckCriterionSubCriterion1 criterion5;
    private protected readonly StiffenerLocalBucklingCriterionSubCriterion1 criterion9;
    private protected readonly StiffenerLocalBucklingCriterionSubCriterion2 criterion10;

    /// <summary>
    /// Each call builds a new list, so a caller can change the returned list without changing what
    /// later calls return.
    /// </summary>
    public static List<string> GetCriterionReferencesPlateSide()
    {
        return [
            "Equation 6.64",
            "Equation 6.65"];
    }
    public static List<string> GetCriterionReferencesStiffenerSide()
    {
        return [
            "Equation 6.66",
            "Equation 6.67",
            "Equation 6.68",
            "Equation 6.69"];
    }
    public static List<string> GetCriterionReferencesOther()
    {
        return [
            "Equation 6.63",
            "Equation 6.83",
            "Equation 6.84",
            "Equation 6.86",
            "Equation 8.1",
            "Equation 8.2"];
    }

    /// <summary>
    /// Use&lt;T&gt;() supplies each sub-criterion instance, and these fields are readonly, so this
    /// constructor is the only place where they are set.
    /// </summary>
    protected SimpleSupportedStiffenerCheckCriterionDefinition()
    {
        criterion1 = Use<SimpleSupportedStiffenerCheckSubCriterion1>();
        criterion2 = Use<SimpleSupportedStiffenerCheckSubCriterion2>();
        criterion3 = Use<SimpleSupportedStiffenerCheckSubCriterion3>();
        criterion4 = Use<SimpleSupportedStiffenerCheckSubCriterion4>();
        criterion11 = Use<SimpleSupportedStiffenerCheckSubCriterion11>();
        criterion12 = Use<SimpleSupportedStiffenerCheckSubCriterion12>();
        criterion13 = Use<SimpleSupportedStiffenerCheckSubCriterion13>();
        criterion5 = Use<StiffenerShearCheckCriterionSubCriterion1>();
        criterion6 = Use<PlateResistanceBetweenStiffenersCriterionSubCriterion1>();
        criterion7 = Use<PlateResistanceBetweenStiffenersCriterionSubCriterion2>();
        criterion9 = Use<StiffenerLocalBucklingCriterionSubCriterion1>();
        criterion10 = Use<StiffenerLocalBucklingCriterionSubCriterion2>();
    }
}


/// <summary>
/// Registers the named variables shared by stiffener criteria: scalar section and load values
/// through DefineVariable, and per-location arrays through DefineObject&lt;double[]&gt;.
/// </summary>
public abstract class StiffenerCheckCriterionScalarVariableDefinition : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
{
    public ScalarVariableDefinition Se1 { get; }
    public ScalarVariableDefinition Se2 { get; }
    public ScalarVariableDefinition PlateWidth { get; }
    public ScalarVariableDefinition PlateThickness { get; }
    public ScalarVariableDefinition EffectiveAreaCombinedCrossSection { get; }
    public ScalarVariableDefinition InertiaMomentY { get; }
    public ScalarVariableDefinition InertiaMomentZ { get; }
    public ScalarVariableDefinition InertiaMomentYZ { get; }
    public ScalarVariableDefinition Isp { get; }
    public ScalarVariableDefinition Ipo { get; }
    public ScalarVariableDefinition Nsd { get; }
    public ScalarVariableDefinition SigmaXSd { get; }
    public ScalarVariableDefinition SigmaXSd1 { get; }
    public ScalarVariableDefinition SigmaXSd2 { get; }
    public ScalarVariableDefinition SigmaYSd { get; }
    public ScalarVariableDefinition SigmaY1Sd { get; }
    public ScalarVariableDefinition SigmaY2Sd { get; }
    public ScalarVariableDefinition TauSd { get; }
    public ScalarVariableDefinition Qdir { get; }
    public ScalarVariableDefinition QFE { get; }
    public ScalarVariableDefinition Q0P { get; }
    public ScalarVariableDefinition Q0S { get; }
    public ScalarVariableDefinition QSdP { get; }
    public ScalarVariableDefinition QSdS { get; }


    public VariableDefinition StiffenerSectionEccentricity { get; }

    public VariableDefinition StiffenerSectionOrientation { get; }

    public VariableDefinition CrossSectionLimits { get; }

    public VariableDefinition CombinedSectionDistances { get; }

    public VariableDefinition CombinedSectionDistancesEffective { get; }

    public VariableDefinition CrossSectionDistanceXyzStar { get; }

    public VariableDefinition AxialLoads { get; }

    public VariableDefinition AxialLoadsPlate { get; }

    public VariableDefinition AxialLoadsBeam { get; }

    public VariableDefinition MomentsAboutNeutralAxis { get; }

    public VariableDefinition MomentsAboutNeutralAxisPlate { get; }

    public VariableDefinition MomentsAboutNeutralAxisBeamForce { get; }

    public VariableDefinition MomentsAboutNeutralAxisBeamMoment { get; }

    public VariableDefinition AverageLongitudinalMembraneStresses { get; }

    public VariableDefinition AverageTransverseMembraneStresses { get; }

    public VariableDefinition AverageShearStresses { get; }

    protected StiffenerCheckCriterionScalarVariableDefinition()
    {

        // The string passed to each Define call is the name the variable is registered under, and
        // some of these strings differ from their property names.
        Se1 = DefineVariable("Se1", description: "Effective width left side");
        Se2 = DefineVariable("Se2", description: "Effective width right side");
        PlateWidth = DefineVariable("PlateWidth", description: "Plate stiffener spacing");
        PlateThickness = DefineVariable("PlateThickness", description: "Plate thickness");
        EffectiveAreaCombinedCrossSection = DefineVariable("EffectiveAreaCombinedCrossSection", description: "Area of the combined, i.e. effective, cross-section");
        InertiaMomentY = DefineVariable("InertiaMomentY", description: "Moment of inertia about the y-axis for the combined, i.e. effective, cross-section");
        InertiaMomentZ = DefineVariable("InertiaMomentZ", description: "Moment of inertia about the z-axis for the combined, i.e. effective, cross-section");
        InertiaMomentYZ = DefineVariable("InertiaMomentYZ", description: "Product of inertia about the y-axis and  the z-axis for the combined, i.e. effective, cross-section");
        // Isp is registered under the name "Is", so a lookup by name must use "Is" and not "Isp".
        Isp = DefineVariable("Is", description: "Moment of inertia about the y-axis with full plate width.");
        Ipo = DefineVariable("Ipo", description: "Product of inertia, or polar moment of inertia, about the y-axis and the z-axis, where distance is measured from the connection between the stiffener and the plate");
        Nsd = DefineVariable("Nsd", description: "Equivalent axial load");
        SigmaXSd = DefineVariable("SigmaXSd", description: "Longitudinal average constant in-plane design stress");
        SigmaXSd1 = DefineVariable("SigmaXSd1", description: "Design axial stress at left side");
        SigmaXSd2 = DefineVariable("SigmaXSd2", description: "Design axial stress at right side");
        SigmaYSd = DefineVariable("SigmaYSd", description: "Design transverse stress");
        SigmaY1Sd = DefineVariable("SigmaY1Sd", description: "The larger design stress among sigma_y1, sigma_y2, and sigma_y3 in the transverse direction, with tensile stresses taken as negative");
        SigmaY2Sd = DefineVariable("SigmaY2Sd", description: "The smaller design stress among sigma_y1, sigma_y2, and sigma_y3 in the transverse direction, with tensile stresses taken as negative");
        TauSd = DefineVariable("TauSd", description: "Design shear stress");
        Qdir = DefineVariable("Qdir", description: "Direct applied lateral load");
        QFE = DefineVariable("QFE", description: "Lateral load accounting for lateral load and moments from the FE analysis");
        Q0P = DefineVariable("Q0P", description: "Equivalent lateral line load representing the effect of transverse compression and shear on the plate side");
        Q0S = DefineVariable("Q0S", description: "Equivalent lateral line load representing the effect of transverse compression and shear on the stiffener side");
        QSdP = DefineVariable("QSdP", description: "The total equivalent design lateral line load on the plate side");
        QSdS = DefineVariable("QSdS", description: "The total equivalent design lateral line load on the stiffener side");
        StiffenerSectionEccentricity = DefineObject<double[]>("StiffenerSectionEccentricity", description: "The stiffener section eccentricity");
        StiffenerSectionOrientation = DefineObject<double[]>("StiffenerSectionOrientation", description: "The stiffener section orientation");
        CrossSectionLimits = DefineObject<double[]>("CrossSectionLimits", description: "The distance from the neutral axis of the combined cross-section to the outermost lower- and upper limit given in the coordinate system of the reference model.");
        CombinedSectionDistances = DefineObject<double[]>("CombinedSectionDistances", description: "The neutral axis offsets for the combined cross-section in each of the three sections/locations along the stiffener/girder.");
        CombinedSectionDistancesEffective = DefineObject<double[]>("CombinedSectionDistancesEffective", description: "The neutral axis offsets for the combined effective cross-section in each of the three sections/locations along the stiffener/girder.");
        // This property is registered under the name "CrossSectionDistanceZStar", not under its
        // own property name.
        CrossSectionDistanceXyzStar = DefineObject<double[]>("CrossSectionDistanceZStar", description: "The distance from the neutral axis of the combined cross-section to the working point of the axial force");
        AxialLoads = DefineObject<double[]>("AxialLoads", description: "Axial load in the combined cross-section at start, midpoint and end of the capacity model");
        AxialLoadsPlate = DefineObject<double[]>("AxialLoadsPlate", description: "Axial load in the plate at start, midpoint and end of the capacity model");
        AxialLoadsBeam = DefineObject<double[]>("AxialLoadsBeam", description: "Axial load in the beam at start, midpoint and end of the capacity model");
        MomentsAboutNeutralAxis = DefineObject<double[]>("MomentsAboutNeutralAxis", description: "Moments about neutral axis at start, midpoint and end of the capacity model");
        MomentsAboutNeutralAxisPlate = DefineObject<double[]>("MomentsAboutNeutralAxisPlate", description: "Moments about the neutral axis due to the axial load in the plate at start, midpoint and end of the capacity model");
        MomentsAboutNeutralAxisBeamForce = DefineObject<double[]>("MomentsAboutNeutralAxisBeamForce", description: "Moments about the neutral axis of the plate flange due to the axial force in the beam at start, midpoint and end of the capacity model");
        MomentsAboutNeutralAxisBeamMoment = DefineObject<double[]>("MomentsAboutNeutralAxisBeamMoment", description: "Moments about the neutral axis of the beam direct from the finite element solution but transformed into the reference system at start, midpoint and end of the capacity model");
        AverageLongitudinalMembraneStresses = DefineObject<double[]>("AverageLongitudinalMembraneStresses", description: "Average longitudinal membrane stresses at start, midpoint and end of the capacity model");
        AverageTransverseMembraneStresses = DefineObject<double[]>("AverageTransverseMembraneStresses", description: "Average transverse membrane stresses at start, midpoint and end of the capacity model");
        AverageShearStresses = DefineObject<double[]>("AverageShearStresses", description: "Average shear stresses at start, midpoint and end of the capacity model");
    }
}

/// <summary>
/// Computes the Equation 6.68 beam-column interaction value, which uses the stiffener-side
/// resistances NksRd and MstRd.
/// </summary>
public class SimpleSupportedStiffenerCheckSubCriterion12 : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
{
    public SimpleSupportedStiffenerCheckSubCriterion12()
    {
        Reference = "Equation 6.68";
    }

    /// <summary>
    /// The value from Formula is reported against a limit of 1, so any value above 1 exceeds the
    /// limit.
    /// </summary>
    public override CriterionResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
    {
        return new CriterionResult(this, new Utilization(Formula(c), 1, this, c.Model.CapacityModelId));
    }

    public double Formula(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
    {
        // Each call to Formula fetches the resistance parameters and the shear resistances again,
        // because nothing is cached between calls or shared with sibling sub-criteria.
        StiffenerResistanceParameters resistanceParameters = StiffenerCheck.ResistanceParametersStiffeners(c);

        double Nsd = c.Loads.Nsd;
        double NksRd = resistanceParameters.NksRd;
        double NE = resistanceParameters.NE;
        double MstRd = resistanceParameters.MstRd;
        double NRd = resistanceParameters.NRd;

        // tau_dp and tau_py
        IndependentCrossSectionParameters crossSectionParameters = StiffenerCheck.GetIndependentProperties(c);
        // The panel shear resistances tau_Rd and tau_Rd_y are needed only as inputs to the
        // tension-field term below.
        ResistanceStiffenedPanelShearStress crossSectionIndependentShear = StiffenerCheck.ResistanceStiffenedPanelToShear(c.Model, crossSectionParameters);
        var tau_Rd = crossSectionIndependentShear.TauRd; //tau_dp
        var tau_Rd_y = crossSectionIndependentShear.TauRdy;  //tau_py

        double tau_Sd = c.Loads.TauSd;
        // Index 2 takes the third component of the xyz distance array, which is the z*
        // eccentricity of the axial force from the neutral axis.
        var zStar = c.Loads.CrossSectionDistanceXyzStar[2]; //z*
        double a = c.Model.StiffenerLength;

        // The tension-field term is added directly to the interaction sum, together with the axial
        // and bending terms.
        double tensionField = UtilityStiffenerFormulas.TensionFieldParameter(c.Model.TensionField, tau_Sd, tau_Rd, tau_Rd_y);

        var lateralLoad = StiffenerCheck.GetDesignLateralLoad(c);
        // The divisor 8 held in width gives q·a²/8, the midspan moment of a simply supported span
        // under a uniform line load; for example QSdS = -10 and a = 4 give |−10|·16/8 = 20.
        const int width = 8;
        double lateralLoadsMom = Math.Abs(lateralLoad.QSdStiffenerSide) * Math.Pow(a, 2) / width;

        // Example with Nsd = 100, NksRd = 500, NRd = 1000, z* = 0.1, moment 20, MstRd = 50 and NE
        // = 1000: 0.2 − 0.2 + (10 − 20)/(50·0.9) ≈ −0.222, before the tension term is added. If
        // Nsd equals NE, the amplification denominator becomes zero, and double division then
        // gives an infinite or NaN value instead of throwing.
        return Nsd / NksRd - 2 * Nsd / NRd + (Nsd * zStar - Math.Abs(lateralLoadsMom)) / (MstRd * (1 - Nsd / NE)) + tensionField;
    }
}


/// <summary>
/// Computes the Equation 6.67 interaction value, which uses the plate-side resistances NkpRd and
/// MpRd but the stiffener-side lateral line load.
/// </summary>
public class SimpleSupportedStiffenerCheckSubCriterion4 : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
{
    public SimpleSupportedStiffenerCheckSubCriterion4()
    {
        Reference = "Equation 6.67";
    }

    public override CriterionResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
    {
        return new CriterionResult(this, new Utilization(Formula(c), 1, this, c.Model.CapacityModelId));
    }

    public double Formula(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
    {
        StiffenerResistanceParameters resistanceParameters = StiffenerCheck.ResistanceParametersStiffeners(c);

        double Nsd = c.Loads.Nsd;
        double NkpRd = resistanceParameters.NkpRd;
        double NRd = resistanceParameters.NRd;
        double MpRd = resistanceParameters.MpRd;
        double NE = resistanceParameters.NE;

        // tau_dp and tau_py
        var crossSectionParameters = StiffenerCheck.GetIndependentProperties(c);
        var crossSectionIndependentShear = StiffenerCheck.ResistanceStiffenedPanelToShear(c.Model, crossSectionParameters);
        var tau_Rd = crossSectionIndependentShear.TauRd; //tau_dp
        var tau_Rd_y = crossSectionIndependentShear.TauRdy; //tau_py

        double tau_Sd = c.Loads.TauSd;
        var zStar = c.Loads.CrossSectionDistanceXyzStar[2]; //z*
        double a = c.Model.StiffenerLength;

        double tensionField = UtilityStiffenerFormulas.TensionFieldParameter(c.Model.TensionField, tau_Sd, tau_Rd, tau_Rd_y);

        var lateralLoad = StiffenerCheck.GetDesignLateralLoad(c);
        const int width = 8;
        double lateralLoadsMom = Math.Abs(lateralLoad.QSdStiffenerSide) * Math.Pow(a, 2) / width;

        // The bending numerator is the reverse of Equations 6.68 and 6.69: lateral moment minus
        // Nsd·z*. With moment 20 and Nsd·z* = 10 it is +10 here and −10 in those two equations.
        return Nsd / NkpRd - 2 * Nsd / NRd + (Math.Abs(lateralLoadsMom) - Nsd * zStar) / (MpRd * (1 - Nsd / NE)) + tensionField;
    }
}

/// <summary>
/// Computes the Equation 6.69 interaction value with the plate-side resistances NkpRd and MpRd.
/// </summary>
public class SimpleSupportedStiffenerCheckSubCriterion13 : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
{
    public SimpleSupportedStiffenerCheckSubCriterion13()
    {
        Reference = "Equation 6.69";
    }

    public override CriterionResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
    {
        return new CriterionResult(this, new Utilization(Formula(c), 1, this, c.Model.CapacityModelId));
    }

    public double Formula(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
    {
        StiffenerResistanceParameters resistanceParameters = StiffenerCheck.ResistanceParametersStiffeners(c);

        double Nsd = c.Loads.Nsd;
        double NkpRd = resistanceParameters.NkpRd;
        double MpRd = resistanceParameters.MpRd;
        double NE = resistanceParameters.NE;

        // tau_dp and tau_py
        var crossSectionParameters = StiffenerCheck.GetIndependentProperties(c);
        var crossSectionIndependentShear = StiffenerCheck.ResistanceStiffenedPanelToShear(c.Model, crossSectionParameters);
        var tau_Rd = crossSectionIndependentShear.TauRd; //tau_dp
        var tau_Rd_y = crossSectionIndependentShear.TauRdy; //tau_py

        double tau_Sd = c.Loads.TauSd;
        var zStar = c.Loads.CrossSectionDistanceXyzStar[2]; //z*
        double a = c.Model.StiffenerLength;

        double tensionField = UtilityStiffenerFormulas.TensionFieldParameter(c.Model.TensionField, tau_Sd, tau_Rd, tau_Rd_y);

        var lateralLoad = StiffenerCheck.GetDesignLateralLoad(c);
        const int width = 8;
        double lateralLoadsMom = Math.Abs(lateralLoad.QSdStiffenerSide) * Math.Pow(a, 2) / width;

        // Unlike Equations 6.67 and 6.68, this sum has no −2·Nsd/NRd term, so NRd is not read.
        return Nsd / NkpRd + (Nsd * zStar - Math.Abs(lateralLoadsMom)) / (MpRd * (1 - Nsd / NE)) + tensionField;
    }
}

/// <summary>
/// Combines the flange check (Equation 8.1) and the web check (Equation 8.2) for stiffener local
/// buckling into a single result.
/// </summary>
public class StiffenerLocalBucklingCriterion : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
{
    private readonly StiffenerLocalBucklingCriterionSubCriterion1 criterion1;
    private readonly StiffenerLocalBucklingCriterionSubCriterion2 criterion2;
    public StiffenerLocalBucklingCriterion()
    {
        Description = "Buckling check of equivalent beam-column, simple supported stiffener";
        Reference = "MELVENIX-RP-C201, Section 8.1 Local buckling of stiffeners and girders.";
        criterion1 = Use<StiffenerLocalBucklingCriterionSubCriterion1>();
        criterion2 = Use<StiffenerLocalBucklingCriterionSubCriterion2>();
    }
    public override CriterionResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
    {
        // Both sub-checks run on every call, and both of their results are attached as relevant
        // results, even though only the larger usage is reported.
        var res1 = criterion1.Check(c);
        var value = res1.Utilization.UsageFactor;
        var res2 = criterion2.Check(c);
        var webLocalBuckling = res2.Utilization.UsageFactor;
        // For example, a flange usage of 0.7 and a web usage of 0.9 give a combined usage of 0.9,
        // reported against a limit of 1.
        var utility = Math.Max(value, webLocalBuckling);
        var uti = new Utilization(
            utility,
            1,
            this,
            c.Model.CapacityModelId);
        return new CriterionResult(
            CriterionType.Combining,
            this,
            uti,
            relevantResults: [res1, res2]);
    }
}

/// <summary>
/// Compares the flange outstand with the Equation 8.1 limit, which comes from the flange thickness,
/// epsilon and the fabrication type.
/// </summary>
public class StiffenerLocalBucklingCriterionSubCriterion1 : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
{
    public StiffenerLocalBucklingCriterionSubCriterion1()
    {

        Reference = "Equation 8.1";
    }

    public override CriterionResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
    {
        var sectionType = c.Model.SectionType;
        var scp = StiffenerCheck.GetIndependentProperties(c);
        var cs = scp.FlangeOutstand;
        // The limit is computed before the switch, so the flange-thickness lookup also runs for
        // section types whose result is then replaced by zero usage.
        var formula = Formula(c);

        Utilization uti;
        // Only these section types have a flange outstand that Equation 8.1 applies to. Every
        // other type, a flat bar among them (it carries no flange), reports zero usage against a
        // limit of 1, so it always passes this check.
        switch (sectionType)
        {
            case Sesam.Sif.Json.EntSectionTypes.IorH:
            case Sesam.Sif.Json.EntSectionTypes.L:
                // Here the actual value is the flange outstand and the allowed value is the
                // computed limit, instead of a ratio checked against 1.
                uti = new Utilization(cs, formula, this, c.Model.CapacityModelId);

                break;
            default:
                uti = new Utilization(0, 1, this, c.Model.CapacityModelId);
                break;
        }

        return new CriterionResult(this, uti);
    }

    private static double Formula(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
    {
        // The flange thickness is looked up from the section type and the section data, and is
        // combined with epsilon and the fabrication type to give the allowed outstand.
        double t = CommonSectionMethods.GetFlangeThickness(c.Model.SectionType, c.Model.Section);
        var fab = c.Model.SectionTypeFabrication;
        double epsilon = c.Model.Epsilon;
        return UtilityStiffenerGirderLocalBuckling.LocalBucklingStiffenerGirderFlangeLimitValue(t, epsilon, fab);

    }
}

/// <summary>
/// Compares the web height with the Equation 8.2 limit, which comes from the web thickness and
/// epsilon.
/// </summary>
public class StiffenerLocalBucklingCriterionSubCriterion2 : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
{

    public StiffenerLocalBucklingCriterionSubCriterion2()
    {
        Reference = "Equation 8.2";
    }

    /// <summary>
    /// Unlike the flange check, this one has no switch on section type, so every section type is
    /// compared with the web limit.
    /// </summary>
    public override CriterionResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
    {
        var hw = CommonSectionMethods.GetWebHeight(c.Model.SectionType, c.Model.Section);
        var webLimitValue = Formula(c);
        var uti = new Utilization(hw, webLimitValue, this, c.Model.CapacityModelId);
        return new CriterionResult(this, uti);
    }

    private static double Formula(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
    {
        var tw = CommonSectionMethods.GetWebThickness(c.Model.SectionType, c.Model.Section);
        return UtilityStiffenerGirderLocalBuckling.LocalBucklingStiffenerGirderWebLimitValue(tw, c.Model.Epsilon);
    }


}

/// <summary>
/// Parent criterion for Equation 6.86, which passes on the result of its single shear sub-criterion
/// under its own identity.
/// </summary>
public class StiffenerShearCheckCriterion : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
{

    private readonly StiffenerShearCheckCriterionSubCriterion1 criterion1;

    public StiffenerShearCheckCriterion()
    {
        Description = "Check for Shear Force from Lateral Load"; // MELVENIX, RPC-201 Equation 6.86

        Reference = "Equation 6.86"; // MELVENIX, RPC-201 Equation 6.86

        criterion1 = Use<StiffenerShearCheckCriterionSubCriterion1>();

    }

    public override CriterionResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
    {

        criterion1.Condition(c);
        // The Value of the sub-criterion result is reported again against a limit of 1, with this
        // criterion and the capacity model id attached.
        var subParameters1 = criterion1.Check(c);
        var value = subParameters1.Value;

        var uti = new Utilization(value, 1, this, c.Model.CapacityModelId);

        return new CriterionResult(this, uti);
    }
}

/// <summary>
/// Computes the Equation 6.86 ratio of the design shear force from the lateral load to the design
/// shear resistance.
/// </summary>
public class StiffenerShearCheckCriterionSubCriterion1 : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
{

    public StiffenerShearCheckCriterionSubCriterion1()
    {
        Reference = "Equation 6.86";
    }

    public override CriterionResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
    {
        return new CriterionResult(this, new Utilization(Formula(c), 1, this, c.Model.CapacityModelId));
    }

    public double Formula(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
    {
        // Both the shear force and the shear resistance come from one
        // StiffenerCheck.StiffenerShearCheck call, so they are evaluated from the same context.
        var sscp = StiffenerCheck.StiffenerShearCheck(c);

        var tau_Sd = sscp.DesignShearForce;

        var tau_Rd = sscp.DesignShearResistance;


        // Any resistance of 1e-08 or below, including zero and negative values, throws a
        // capacity-model exception; the message formats the value with the invariant culture so it
        // reads the same in every locale.
        if (tau_Rd <= 1e-08) // Make sure that 0 is not an acceptable denominator in the division.
        {
            throw new SesamCoreUlsCapacityModelException($"{nameof(StiffenerShearCheckCriterionSubCriterion1)}.{nameof(Formula)} -- vRd is less or equal to zero, vRd = {tau_Rd.ToString(System.Globalization.CultureInfo.InvariantCulture)}{RPC201References.Messages.AbortsCurrentCapacityModelB}");
        }

        // For example, a shear force of 50 and a resistance of 200 give a usage of 0.25.
        return tau_Sd / tau_Rd;
    }
}
