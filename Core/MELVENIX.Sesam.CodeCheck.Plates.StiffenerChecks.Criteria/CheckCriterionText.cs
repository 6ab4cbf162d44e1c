/*
 * Holds string constants that name parameters reported by stiffener checks. Each key is paired
 * with a constant ending in D that holds its readable description. Because these are const fields,
 * their values are compiled into every caller, so a changed key or text takes effect only after
 * the assemblies that use it are rebuilt.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using System.Linq;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
  public static class CheckCriterionText
  {
    /// <summary>
    /// Most key strings match their constant names, but Isp and the three XyzStar constants below
    /// differ, so any code that compares by value must use the string, not the identifier.
    /// </summary>
    public const string IndependentCrossSectionParameters = "IndependentCrossSectionParameters";
    public const string IndependentCrossSectionParametersD = @"The independent cross-section parameters which define the cross-section";

    public const string DependentCrossSectionParameters = "DependentCrossSectionParameters";
    public const string DependentCrossSectionParametersD = @"The dependent cross-section parameters computed from the independent cross-section parameters which define the cross-section";

    public const string DesignLateralLoadParameters = "DesignLateralLoadParameters";
    public const string DesignLateralLoadParametersD = @"The equivalent lateral load parameters";

    public const string StiffenerCheckSide = "StiffenerCheckSide";
    public const string StiffenerCheckSideD = @"The current stiffener check side";

    /// <summary>
    /// Se1 and Se2 form a left/right pair of effective widths, in the same left/right order as
    /// SigmaXSd1 and SigmaXSd2 below.
    /// </summary>
    public const string Se1 = "Se1";
    public const string Se1D = @"Effective width left side";
    
    public const string Se2 = "Se2";
    public const string Se2D = @"Effective width right side";

    /// <summary>
    /// The description calls this width the stiffener spacing, so the reported value is the
    /// distance between stiffeners, not a total plate breadth.
    /// </summary>
    public const string PlateWidth = "PlateWidth";
    public const string PlateWidthD = @"Plate stiffener spacing";

    public const string PlateThickness = "PlateThickness";
    public const string PlateThicknessD = @"Plate thickness";

    /// <summary>
    /// The next four entries are properties of the combined effective cross-section, while Isp
    /// below uses the full plate width instead.
    /// </summary>
    public const string EffectiveAreaCombinedCrossSection = "EffectiveAreaCombinedCrossSection";
    public const string EffectiveAreaCombinedCrossSectionD = @"Area of the combined, i.e. effective, cross-section";

    public const string InertiaMomentY = "InertiaMomentY";
    public const string InertiaMomentYD = @"Moment of inertia about the y-axis for the combined, i.e. effective, cross-section";

    public const string InertiaMomentZ = "InertiaMomentZ";
    public const string InertiaMomentZD = @"Moment of inertia about the z-axis for the combined, i.e. effective, cross-section";

    public const string InertiaMomentYZ = "InertiaMomentYZ";
    public const string InertiaMomentYZD = @"Product of inertia about the y-axis and  the z-axis for the combined, i.e. effective, cross-section";

    /// <summary>
    /// The key value is "Is", not "Isp", so reports and lookups see "Is".
    /// </summary>
    public const string Isp = "Is";
    public const string IspD = @"Moment of inertia about the y-axis with full plate width.";

    /// <summary>
    /// Unlike the neutral-axis quantities above, Ipo's description measures distance from the
    /// connection between stiffener and plate.
    /// </summary>
    public const string Ipo = "Ipo";
    public const string IpoD = @"Product of inertia, or polar moment of inertia, about the y-axis and the z-axis, where distance is measured from the connection between the stiffener and the plate";

    public const string Nsd = "Nsd";
    public const string NsdD = @"Equivalent axial load";

    /// <summary>
    /// SigmaXSd is one constant average stress, while SigmaXSd1 and SigmaXSd2 give the left and
    /// right values when the stress varies across the width.
    /// </summary>
    public const string SigmaXSd = "SigmaXSd";
    public const string SigmaXSdD = @"Longitudinal average constant in-plane design stress";

    public const string SigmaXSd1 = "SigmaXSd1";
    public const string SigmaXSd1D = @"Design axial stress at left side";
    
    public const string SigmaXSd2 = "SigmaXSd2";
    public const string SigmaXSd2D = @"Design axial stress at right side";

    public const string SigmaYSd = "SigmaYSd";
    public const string SigmaYSdD = @"Design transverse stress";
    
    /// <summary>
    /// SigmaY1Sd and SigmaY2Sd are the larger and smaller of three transverse stresses under the
    /// convention that tension is negative, so a tensile value reported here carries a minus sign.
    /// </summary>
    public const string SigmaY1Sd = "SigmaY1Sd";
    public const string SigmaY1SdD = @"The larger design stress among sigma_y1, sigma_y2, and sigma_y3 in the transverse direction, with tensile stresses taken as negative";
    
    public const string SigmaY2Sd = "SigmaY2Sd";
    public const string SigmaY2SdD = @"The smaller design stress among sigma_y1, sigma_y2, and sigma_y3 in the transverse direction, with tensile stresses taken as negative";

    public const string TauSd = "TauSd";
    public const string TauSdD = @"Design shear stress";

    /// <summary>
    /// The lateral loads go from the directly applied load and the FE-based load to equivalent line
    /// loads for each side; QSdP and QSdS are the totals for the plate side and the stiffener side.
    /// </summary>
    public const string Qdir = "Qdir";
    public const string QdirD = @"Direct applied lateral load";

    public const string QFE = "QFE";
    public const string QFED = @"Lateral load accounting for lateral load and moments from the FE analysis";

    public const string Q0P = "Q0P";
    public const string Q0PD = @"Equivalent lateral line load representing the effect of transverse compression and shear on the plate side";

    public const string Q0S = "Q0S";
    public const string Q0SD = @"Equivalent lateral line load representing the effect of transverse compression and shear on the stiffener side";

    public const string QSdP = "QSdP";
    public const string QSdPD = @"The total equivalent design lateral line load on the plate side";

    public const string QSdS = "QSdS";
    public const string QSdSD = @"The total equivalent design lateral line load on the stiffener side";

    public const string StiffenerSectionEccentricity = "StiffenerSectionEccentricity";
    public const string StiffenerSectionEccentricityD = @"The stiffener section eccentricity";

    public const string StiffenerSectionOrientation = "StiffenerSectionOrientation";
    public const string StiffenerSectionOrientationD = @"The stiffener section orientation";

    /// <summary>
    /// Both keys hold offsets at three sections along the member, one set for the full combined
    /// section and one for the effective section.
    /// </summary>
    public const string CombinedSectionDistances = "CombinedSectionDistances";
    public const string CombinedSectionDistancesD = @"The neutral axis offsets for the combined cross-section in each of the three sections/locations along the stiffener/girder.";

    public const string CombinedSectionDistancesEffective = "CombinedSectionDistancesEffective";
    public const string CombinedSectionDistancesEffectiveD = @"The neutral axis offsets for the combined effective cross-section in each of the three sections/locations along the stiffener/girder.";

    /// <summary>
    /// The key value ends in ZStar while the identifier says XyzStar; the two optimized plate-side
    /// and stiffener-side keys below follow the same pattern.
    /// </summary>
    public const string CrossSectionDistanceXyzStar = "CrossSectionDistanceZStar";
    public const string CrossSectionDistanceXyzStarD = @"The distance from the neutral axis of the combined cross-section to the working point of the axial force";

    public const string CrossSectionLimits = "CrossSectionLimits";
    public const string CrossSectionLimitsD = @"The distance from the neutral axis of the combined cross-section to the outermost lower- and upper limit given in the coordinate system of the reference model.";

    public const string OptimizedCrossSectionDistanceXyzStarPlateSide = "OptimizedCrossSectionDistanceZStarPlateSide";
    public const string OptimizedCrossSectionDistanceXyzStarPlateSideD = @"The optimized distance from the neutral axis of the combined cross-section to the working point of the axial force at the plate side";

    public const string OptimizedCrossSectionDistanceXyzStarStiffenerSide = "OptimizedCrossSectionDistanceZStarStiffenerSide";
    public const string OptimizedCrossSectionDistanceXyzStarStiffenerSideD = @"The optimized distance from the neutral axis of the combined cross-section to the working point of the axial force at the stiffener side";

    /// <summary>
    /// From here on, every description speaks of three values, at the start, midpoint and end of
    /// the capacity model, in that order.
    /// </summary>
    public const string AxialLoads = "AxialLoads";
    public const string AxialLoadsD = @"Axial load in the combined cross-section at start, midpoint and end of the capacity model";

    public const string AxialLoadsPlate = "AxialLoadsPlate";
    public const string AxialLoadsPlateD = @"Axial load in the plate at start, midpoint and end of the capacity model";

    public const string AxialLoadsBeam = "AxialLoadsBeam";
    public const string AxialLoadsBeamD = @"Axial load in the beam at start, midpoint and end of the capacity model";

    /// <summary>
    /// The moment entries split the total into a part from the plate's axial load, a part from the
    /// beam's axial force about the plate flange axis, and the beam's own FE moment transformed
    /// into the reference system.
    /// </summary>
    public const string MomentsAboutNeutralAxis = "MomentsAboutNeutralAxis";
    public const string MomentsAboutNeutralAxisD = @"Moments about neutral axis at start, midpoint and end of the capacity model";

    public const string MomentsAboutNeutralAxisPlate = "MomentsAboutNeutralAxisPlate";
    public const string MomentsAboutNeutralAxisPlateD = @"Moments about the neutral axis due to the axial load in the plate at start, midpoint and end of the capacity model";
    
    public const string MomentsAboutNeutralAxisBeamForce = "MomentsAboutNeutralAxisBeamForce";
    public const string MomentsAboutNeutralAxisBeamForceD = @"Moments about the neutral axis of the plate flange due to the axial force in the beam at start, midpoint and end of the capacity model";
    
    public const string MomentsAboutNeutralAxisBeamMoment = "MomentsAboutNeutralAxisBeamMoment";
    public const string MomentsAboutNeutralAxisBeamMomentD = @"Moments about the neutral axis of the beam direct from the finite element solution but transformed into the reference system at start, midpoint and end of the capacity model";

    /// <summary>
    /// The three stress entries give average longitudinal, transverse and shear stresses at the
    /// same three positions.
    /// </summary>
    public const string AverageLongitudinalMembraneStresses = "AverageLongitudinalMembraneStresses";
    public const string AverageLongitudinalMembraneStressesD = @"Average longitudinal membrane stresses at start, midpoint and end of the capacity model";

    public const string AverageTransverseMembraneStresses = "AverageTransverseMembraneStresses";
    public const string AverageTransverseMembraneStressesD = @"Average transverse membrane stresses at start, midpoint and end of the capacity model";

    public const string AverageShearStresses = "AverageShearStresses";
    public const string AverageShearStressesD = @"Average shear stresses at start, midpoint and end of the capacity model";
  }
}
