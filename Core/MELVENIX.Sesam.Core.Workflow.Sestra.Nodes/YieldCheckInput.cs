/*
 * Prepares the input for one yield run by keeping the run directive and the yield model, then
 * changing that model in place from the workflow data. The constructor applies changes in a fixed
 * order: default scaling factors first for every element, then element-set factors, then the
 * material factor. Because of this order, a set-specific factor always overrides a default one,
 * whatever order the directives come in. Callers get the changed model through YieldModel, and the
 * time history directive is set later through its internal setter.
 */
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Assign;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run;
using MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders;
using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
using YieldCheck = MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run.YieldCheck;

public class YieldCheckInput : UlsRunCheckInputBase
{
    private readonly YieldCheck yieldCheck;
    private readonly SifYieldModelJson yieldModelJson;

    public YieldCheckInput(YieldCheck yieldCheck, YieldJnlWorkflowData workflowData, SifYieldModelJson yieldModelJson)
        : base(yieldCheck.RunName)
    {
        this.yieldCheck = yieldCheck;
        this.yieldModelJson = this.yieldCheck != null ? yieldModelJson : default!;

        YieldElementResultPointsDirective = workflowData.YieldElementResultPointsDirective;

        // Update utilization scaling factors if all yield elements should be rescaled
        foreach (YieldStressFactorDirective directive in workflowData.YieldStressFactors)
        {
            // A Default directive writes its factor into every element of every set; if several
            // Default directives exist, the last one in the list wins.
            if (directive.Selection == YieldStressFactorSelection.Default)
            {
                foreach (var elementSet in this.yieldModelJson.ElementSets)
                {
                    foreach (var elementJson in elementSet.Elements)
                    {
                        elementJson.UtilizationScalingFactor = directive.UsageFactorScaling;
                    }
                }
            }
        }
        // Update utilization scaling factors if an element set should be rescaled
        foreach (YieldStressFactorDirective directive in workflowData.YieldStressFactors)
        {
            // This loop runs after the Default loop, so a matching set keeps its own factor even
            // if a Default directive appears after it in the list.
            if (directive.Selection == YieldStressFactorSelection.ElementSet)
            {
                foreach (var elementSet in this.yieldModelJson.ElementSets)
                {
                    // Names match ignoring case and surrounding spaces, so " Deck " selects the
                    // set "deck"; a name that matches no set changes nothing.
                    if (elementSet.Name.ToLower().Trim().Equals(directive.ElementName.ToLower().Trim()))
                    {
                        foreach (var elementJson in elementSet.Elements)
                        {
                            elementJson.UtilizationScalingFactor = directive.UsageFactorScaling;
                        }
                    }
                }
            }
        }
        // When assigned, the single material factor replaces GammaM of every material in every
        // set.
        if (workflowData.MaterialFactorDirectiveIsAssigned)
        {
            foreach (var elementSet in this.yieldModelJson.ElementSets)
            {
                foreach (var material in elementSet.Materials)
                {
                    material.GammaM = workflowData.MaterialFactor.Gamma;
                }
            }
        }
    }

    /// <summary>
    /// Returns the same instance the constructor changed, not a copy.
    /// </summary>
    public SifYieldModelJson YieldModel => yieldModelJson;

    /// <summary>
    /// The TIMEHISTORY RUN YIELD TIME directive for this RUN YIELD command, if it exists.
    /// </summary>
    public TimeHistoryYieldTimeDirective TimeHistoryDirective { get; internal set; } = null!;

    /// <inheritdoc />
    protected override ITimeHistoryDirective GetTimeHistoryDirective() => TimeHistoryDirective!;

    /// <summary>
    /// The DEFINE YIELD ELEMENT RESULT POINTS directive for this RUN YIELD command, if it exists.
    /// </summary>
    public YieldElementResultPointsDirective YieldElementResultPointsDirective { get; internal set; }
}
