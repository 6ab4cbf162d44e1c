/*
 * Result tree for buckling checks, built from plain settable properties with no equality: each run
 * entry carries a capacity model id, connection ids and a result case, then per-rule results that
 * hold criterion results with scalar and vector variables. Only the top-level list is marked
 * Required.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MELVENIX.Sesam.Sif.Json;

public class SifBucklingResults
{
    [Required]
    public List<SifResultModel> BucklingResults { get; set; }
}
/// <summary>
/// CapacityModelId is an int here but a string in the criterion result types, so matching the two
/// needs a conversion.
/// </summary>
public class SifResultModel
{

        public string RunId { get; set; }
        public int CapacityModelId { get; set; }
        public List<int> ConnectionIds { get; set; }
        public int ResultCase { get; set; }
        public List<SifResults> Results { get; set; }
    
}

/// <summary>
/// Each rule result keeps two lists: CriteriaResults with full variables and
/// RelevantCriterionResults with the status fields only.
/// </summary>
public class SifResults
{
        public string RuleId { get; set; }
        public string Reference { get; set; }
        public bool IsSatisfied { get; set; }
        public bool Checked { get; set; }
        public List<SifCriteriaResults> CriteriaResults { get; set; }
        public List<SifCriterionResults> RelevantCriterionResults { get; set; }
    
}

public class SifCriteriaResults
{
    public string CriterionId { get; set; }
    public string Reference { get; set; }

    public bool IsSatisfied { get; set; }

    public int ResultStatus { get; set; }
    public string Message { get; set; }

    public double UsageFactor { get; set; }
    public string CapacityModelId { get; set; }

    /// <summary>
    /// Variables and VariableVectors are the only members that SifCriterionResults lacks; both stay
    /// null unless set.
    /// </summary>
    public SifResultVariables Variables { get; set; }

    public SifResultVariableVectors VariableVectors { get; set; }
}

/// <summary>
/// Same status fields as SifCriteriaResults without the variable blocks.
/// </summary>
public class SifCriterionResults
{
    public string CriterionId { get; set; }
    public string Reference { get; set; }

    public bool IsSatisfied { get; set; }
    public int ResultStatus { get; set; }
    public string Message { get; set; }

    public double UsageFactor { get; set; }
    public string CapacityModelId { get; set; }

}

/// <summary>
/// Scalar variables of one criterion; every member is a double, so a value that is never set reads
/// as 0.
/// </summary>
public class SifResultVariables
{
    public double Se1 { get; set; }
    public double Se2 { get; set; }
    public double PlateThickness { get; set; }
    public double PlateWidth { get; set; }
    public double EffectiveAreaCombinedCrossSection { get; set; }
    public double InertiaMomentY { get; set; }
    public double InertiaMomentZ { get; set; }
    public double InertiaMomentYZ { get; set; }
    public double Is { get; set; }
    public double Ipo { get; set; }
    public double Nsd { get; set; }
    public double SigmaXSd { get; set; }
    public double SigmaXSd1 { get; set; }
    public double SigmaXSd2 { get; set; }
    public double SigmaYSd { get; set; }
    public double SigmaY1Sd { get; set; }
    public double SigmaY2Sd { get; set; }
    public double TauSd { get; set; }
    public double Qdir { get; set; }
    public double QFE { get; set; }
    public double Q0P { get; set; }
    public double Q0S { get; set; }
    public double QSdp { get; set; }
    public double QSds { get; set; }
}

/// <summary>
/// Vector variables held as lists of doubles; unlike the scalars, a list that is never set stays
/// null rather than empty.
/// </summary>
public class SifResultVariableVectors
{
    public List<double> StiffenerSectionEccentricity { get; set; }
    public List<double> StiffenerSectionOrientation { get; set; }
    public List<double> CrossSectionLimits { get; set; }
    public List<double> OptimizedCrossSectionDistanceZStarPlateSide { get; set; }
    public List<double> AxialLoads { get; set; }
    public List<double> AxialLoadsPlate { get; set; }
    public List<double> AxialLoadsBeam { get; set; }
    public List<double> MomentsAboutNeutralAxis { get; set; }
    public List<double> AverageLongitudinalMembraneStresses { get; set; }
    public List<double> AverageTransverseMembraneStresses { get; set; }
    public List<double> AverageShearStresses { get; set; }
}
