/*
 * Types the criterion base for a model alone; subclasses implement Check, and Condition returns
 * true unless overridden.
 */
namespace MELVENIX.Sesam.CodeCheck.Core.RuleModel
{

    public abstract class CriterionDefinition<TModel> : CriterionDefinition, IConditionalCriterionDefinition<TModel>
    {
        protected CriterionDefinition() : base()
        { }

        public abstract CriterionResult Check(EvaluationContext<TModel> model);
        public virtual bool Condition(EvaluationContext<TModel> model) => true;
    }
}
