using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

/// <summary>
/// Section mechanics of a stiffener with its plate flange: the neutral axis of the combined
/// section, the working point of the axial force and the moments about the neutral axis.
/// Distances are {x, y, z} in the reference system, measured from the mid-plane of the plate.
/// </summary>
public static class StiffenerLoadsMethods
{
    /// <summary>
    /// Offset of the neutral axis (area centre) of the plate flange of widths se1, se2 and
    /// thicknesses t1, t2 together with the stiffener at its eccentricity.
    /// </summary>
    public static double[] ComputeNeutralAxisOffsetsForTheCombinedSection(double se1, double se2, double t1, double t2,
        StiffenerCheckModel stiffenerCheckModel)
    {
        var eccentricity = stiffenerCheckModel.EngineeringTransformationEccentricityAndSectionOrientation.Eccentricity;
        double areaStiffener = stiffenerCheckModel.GeneralSection.Area;
        double areaPlate = 0.5 * (se1 + se2) * 0.5 * (t1 + t2);
        double areaCentrePlate = areaPlate > 0 ? CombinedCrossSectionComputer.ComputeAreaCentreOfPlate(areaPlate, se1, se2, t1, t2) : 0.0;
        double areaTot = areaPlate + areaStiffener;
        return
        [
            0.0,
            (areaCentrePlate * areaPlate + areaStiffener * eccentricity[1]) / areaTot,
            (ColumnModelDefinitions.ZPlate * areaPlate + areaStiffener * eccentricity[2]) / areaTot
        ];
    }

    /// <summary>
    /// Distance from the neutral axis of the combined section to the working point of the axial
    /// force, z*. The membrane force acts in the plate mid-plane, so z* runs from the neutral axis
    /// to it; with the plate at the top (the stiffener below, at negative z) z* is positive. z* is
    /// not optimised here.
    /// </summary>
    public static double[] ComputeCrossSectionDistanceXyzStar(StiffenerCheckModel.StiffenerBoundaryConditionOption supportType,
        CommonEnums.BucklingType bucklingType, double[] neutralAxisOffsets)
    {
        return [-neutralAxisOffsets[0], -neutralAxisOffsets[1], ColumnModelDefinitions.ZPlate - neutralAxisOffsets[2]];
    }

    /// <summary>
    /// Moments about the neutral axis at each cross-section: the total, the share of the axial
    /// force in the plate (at the plate mid-plane), the share of the axial force in the beam (at
    /// its eccentricity) and the beam's own bending moment turned into the reference system.
    /// Compression is positive, as in the axial forces of the checker.
    /// </summary>
    public static (List<double> Total, List<double> Plate, List<double> BeamForce, List<double> BeamMoment) ComputeMomentsAboutNeutralAxis(
        StiffenerCheckModel stiffenerCheckModel,
        Dictionary<ISifIndex, ConstantLinePlaneStressState> crossSectionAverageConstantStresses,
        Dictionary<ISifIndex, List<BeamForceAndResultants>> crossSectionConstantBeamForce,
        double[] neutralAxisOffsets,
        double[] transformation)
    {
        var eccentricity = stiffenerCheckModel.EngineeringTransformationEccentricityAndSectionOrientation.Eccentricity;
        double zNa = neutralAxisOffsets[2];
        var total = new List<double>();
        var plate = new List<double>();
        var beamForce = new List<double>();
        var beamMoment = new List<double>();
        foreach (var kvp in crossSectionAverageConstantStresses)
        {
            double plateForce = -kvp.Value.StressesReal[0] * stiffenerCheckModel.PlateGeometry.Area;
            double mPlate = plateForce * (ColumnModelDefinitions.ZPlate - zNa);
            double mBeamForce = 0, mBeamMoment = 0;
            if (crossSectionConstantBeamForce.Count > 0)
            {
                var forces = crossSectionConstantBeamForce[kvp.Key].First().ForcesReal;
                mBeamForce = -forces[0] * (eccentricity[2] - zNa);
                // Beam moments (Mx, My, Mz) at indexes 3 to 5 in the beam's local axes; the row
                // of the local-to-reference matrix for the reference y axis picks the bending moment.
                if (forces.Length >= 6)
                    mBeamMoment = transformation[3] * forces[3] + transformation[4] * forces[4] + transformation[5] * forces[5];
            }
            plate.Add(mPlate);
            beamForce.Add(mBeamForce);
            beamMoment.Add(mBeamMoment);
            total.Add(mPlate + mBeamForce + mBeamMoment);
        }
        return (total, plate, beamForce, beamMoment);
    }
}

/// <summary>
/// Builds the loads of one stiffener evaluation.
/// </summary>
public static class StiffenerLoadsFactory
{
    public static StiffenerLoads Create(EngineeringModelPlateGeometry effectivePlateGeometry, double nsd, double[] sigmaXSd,
        double sigmaYSd, double sigmaY1Sd, double sigmaY2Sd, double tauSd, double tauwSd, double pDir,
        double[] combinedSectionDistances, double[] combinedSectionDistancesEffective, double[] crossSectionDistanceXyzStar,
        double[] axialForces, double[] axialForcesPlate, double[] axialForcesBeam,
        double[] momentsAboutNeutralAxis, double[] momentsAboutNeutralAxisPlate, double[] momentsAboutNeutralAxisBeamForce,
        double[] momentsAboutNeutralAxisBeamMoment, double[] averageLongitudinalMembraneStresses,
        double[] averageTransverseMembraneStresses, double[] averageShearStresses)
    {
        // tauwSd (the web shear stress) has no place in the loads; the checks do not read it.
        return new StiffenerLoads
        {
            EffectivePlateGeometry = effectivePlateGeometry,
            Nsd = nsd,
            SigmaXSd = sigmaXSd,
            SigmaYSd = sigmaYSd,
            SigmaY1Sd = sigmaY1Sd,
            SigmaY2Sd = sigmaY2Sd,
            TauSd = tauSd,
            Psd = System.Math.Abs(pDir),
            Pdir = pDir,
            CombinedSectionDistances = combinedSectionDistances,
            CombinedSectionDistancesEffective = combinedSectionDistancesEffective,
            CrossSectionDistanceXyzStar = crossSectionDistanceXyzStar,
            AxialForces = axialForces,
            AxialForcesPlate = axialForcesPlate,
            AxialForcesBeam = axialForcesBeam,
            MomentsAboutNeutralAxis = momentsAboutNeutralAxis,
            MomentsAboutNeutralAxisPlate = momentsAboutNeutralAxisPlate,
            MomentsAboutNeutralAxisBeamForce = momentsAboutNeutralAxisBeamForce,
            MomentsAboutNeutralAxisBeamMoment = momentsAboutNeutralAxisBeamMoment,
            AverageLongitudinalMembraneStresses = averageLongitudinalMembraneStresses,
            AverageTransverseMembraneStresses = averageTransverseMembraneStresses,
            AverageShearStresses = averageShearStresses,
        };
    }
}
