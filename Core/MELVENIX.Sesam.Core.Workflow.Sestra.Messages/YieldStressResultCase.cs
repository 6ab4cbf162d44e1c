using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

/// <summary>
/// Yield stress results for all elements in one result case at one time instant.
/// </summary>
public class YieldStressResultCase
{
    public double TimeInstant { get; set; }

    public List<YieldStressElementResult>? ElementResults { get; set; }

    public int ResultCaseId { get; set; }

    public string RunId { get; set; }

    public bool IsFirstResultCase { get; set; }
}

/// <summary>
/// The per-element result repeats the time, result case and run, so it can be grouped without its
/// parent.
/// </summary>
public class YieldStressElementResult
{
    public double TimeInstant { get; set; }

    public int ElementNumber { get; set; }

    public int ResultCaseId { get; set; }

    public List<double> TheRelevantStress { get; set; }

    public List<CriterionResult> CriteriaResults { get; set; }

    public YieldStressType StressType { get; set; }

    public string SetName { get; set; }

    /// <summary>
    /// UsageFactorScaling and GammaM are stored alongside the criteria so the usage factors can be
    /// interpreted later.
    /// </summary>
    public double UsageFactorScaling { get; set; }

    public double GammaM { get; set; }

    // The Run Id, need to be able to combine a result to time-domain result,
    // she results are grouped by Run Id.
    public string RunId { get; set; }
}
