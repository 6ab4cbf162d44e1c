/*
 * Runs a yield rule built on CodeCheckRule through Check with an EvaluationContext holding a model
 * and loads, and checks the usage factor, satisfied flag, Checked flag and status it returns. It
 * covers a passing and an overstressed plate, a criterion that throws, a rule with no criteria, a
 * default Utilization, and objects recorded in a context without a name.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.Core.YieldCheck.Plates;
using MELVENIX.Sesam.YieldCheck.Plates;

namespace Tests.FiniteElement;

public class CodeCheckCoreTests
{
    /// <summary>
    /// Sets its RuleId and, unless told not to, defines the one yield criterion; without it the
    /// rule has no criteria at all.
    /// </summary>
    private class YieldRule : CodeCheckRule<YieldModel, YieldLoads>
    {
        public YieldRule(bool withCriterion = true)
        {
            RuleId = "Yield";
            if (withCriterion) DefineCriterion<GeneralYieldCheckCriterion>();
        }
    }

    /// <summary>
    /// Allowed stress is 355 / 1.15, about 308.70.
    /// </summary>
    private static readonly YieldModel Steel = new() { Yield = 355.0, GammaM = 1.15, UsageFactorScaling = 1.0 };

    [Fact]
    public void YieldCriterionGivesStressOverAllowedStress()
    {
        var result = new YieldRule().Check(new EvaluationContext<YieldModel, YieldLoads>(Steel, new YieldLoads { relevantStress = 200.0 }));

        Assert.True(result.Checked);
        Assert.True(result.IsSatisfied);
        // 200 / 308.70 gives about 0.648, below 1, so the check is satisfied with status Ok.
        Assert.Equal(200.0 / (355.0 / 1.15), result.MaxUsageFactor, 9);
        Assert.Equal(ResultStatus.Ok, result.ResultStatus);
    }

    [Fact]
    public void OverstressedPlateIsNotSatisfied()
    {
        var result = new YieldRule().Check(new EvaluationContext<YieldModel, YieldLoads>(Steel, new YieldLoads { relevantStress = 400.0 }));

        Assert.False(result.IsSatisfied);
        // 400 / 308.70 gives about 1.296.
        Assert.True(result.MaxUsageFactor > 1.0);
    }

    [Fact]
    public void ACriterionThatFailsBecomesAnErrorResultInsteadOfEndingTheCheck()
    {
        // No model: the criterion throws inside Check, and the proxy turns it into an Error result.
        var result = new YieldRule().Check(new EvaluationContext<YieldModel, YieldLoads>(null, new YieldLoads()));

        // The check returns normally; the failure shows only as the Error status.
        Assert.Equal(ResultStatus.Error, result.ResultStatus);
    }

    [Fact]
    public void ARuleWithNoCriteriaIsNotChecked()
    {
        var result = new YieldRule(withCriterion: false).Check(new EvaluationContext<YieldModel, YieldLoads>(Steel, new YieldLoads()));

        // A rule with nothing to evaluate is neither checked nor satisfied, yet still reports its
        // RuleId and an Error status.
        Assert.False(result.Checked);
        Assert.False(result.IsSatisfied);
        Assert.Equal("Yield", result.RuleId);
        Assert.Equal(ResultStatus.Error, result.ResultStatus);
    }

    [Fact]
    public void AUtilizationNeverSetIsNeitherValuedNorSatisfied()
    {
        var neverSet = default(Utilization);

        Assert.False(neverSet.HasValue);
        Assert.False(neverSet.IsSatisfied());
    }

    [Fact]
    public void ObjectsRecordedWithoutANameAreFoundByTheirType()
    {
        var context = new EvaluationContext<YieldModel, YieldLoads>(Steel, new YieldLoads());
        // Two variables defined by type alone; the string lookup must pick the string and not the
        // double array.
        context.RecordVariableValue(VariableDefinition.DefineTypedVariable<string>(), "plate 7");
        context.RecordVariableValue(VariableDefinition.DefineTypedVariable<double[]>(), new[] { 1.0 });

        Assert.True(context.TryGetObject<string>(out var name));
        Assert.Equal("plate 7", name);
    }
}
