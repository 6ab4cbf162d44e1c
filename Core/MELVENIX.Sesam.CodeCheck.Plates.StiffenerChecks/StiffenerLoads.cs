/*
 * Mutable set of design stresses, forces and moments for one stiffener, read by StiffenerCheck;
 * the struct does no checking of its own.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

public struct StiffenerLoads
{
    public double Nsd { get; set; }
    /// <summary>
    /// StiffenerTorsionalBucklingMethod averages elements 0 and 1, so at least two entries are
    /// needed.
    /// </summary>
    public double[] SigmaXSd { get; set; }
    public double SigmaYSd { get; set; }
    public double SigmaY1Sd { get; set; }
    public double SigmaY2Sd { get; set; }
    public double TauSd { get; set; }
    public double Psd { get; set; }
    public double Pdir { get; set; }
    public EngineeringModelPlateGeometry EffectivePlateGeometry { get; set; }

    public double[] CombinedSectionDistances { get; set; }

    public double[] CombinedSectionDistancesEffective { get; set; }

    public double[] CrossSectionDistanceXyzStar { get; set; }
    public double[] AxialForces { get; set; }
    public double[] AxialForcesPlate { get; set; }
    public double[] AxialForcesBeam { get; set; }

    /// <summary>
    /// ComputeDesignLateralLoad reads elements 0, 1 and 2, so three entries are needed; copies of
    /// this struct share the same arrays.
    /// </summary>
    public double[] MomentsAboutNeutralAxis { get; set; }
    public double[] MomentsAboutNeutralAxisPlate { get; set; }
    public double[] MomentsAboutNeutralAxisBeamForce { get; set; }
    public double[] MomentsAboutNeutralAxisBeamMoment { get; set; }

    public double[] AverageLongitudinalMembraneStresses { get; set; }
    public double[] AverageTransverseMembraneStresses { get; set; }
    public double[] AverageShearStresses { get; set; }
}
