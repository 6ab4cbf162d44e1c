/*
 * Types the criterion base for a model plus loads; Condition defaults to true, and the interface's
 * Check is forwarded explicitly to the abstract Check that subclasses implement.
 */
namespace MELVENIX.Sesam.CodeCheck.Core.RuleModel
{
    public abstract class CriterionDefinition<TModel, TLoads> : CriterionDefinition, IConditionalCriterionDefinition<TModel, TLoads>
    {
        protected CriterionDefinition() : base()
        { }

        public abstract CriterionResult Check(EvaluationContext<TModel, TLoads> c);
        public virtual bool Condition(EvaluationContext<TModel, TLoads> evaluationContext) => true;
        CriterionResult IConditionalCriterionDefinition<TModel, TLoads>.Check(EvaluationContext<TModel, TLoads> c) => Check(c);
    }
}
