using System.Collections.Generic;

namespace MELVENIX.Sesam.CodeCheck.Core.RuleModel
{
    /// <summary>
    /// Declares a rule to check conditional replacement checks. To define a specific rule, IRule should be implemented.
    /// </summary>
    public interface IRule<TModel>
    {
        /// <summary>
        /// Peforms the rule checking operation
        /// </summary>
        /// <returns>True iff all the conditional replacement checks were passed.</returns>
        RuleCheckResult Check(EvaluationContext<TModel> evaluationContext);
        /// <summary>
        /// List of all the criteria in this rule
        /// </summary>
        /// <value>The replacement checks.</value>
        IEnumerable<IConditionalCriterionDefinition<TModel>> Criteria { get; }
    }


    /// <summary>
    /// Declares a rule to check conditional replacement checks. To define a specific rule, IRule should be implemented.
    /// </summary>
    public interface IRule<TModel, TInput>
    {

        /// <summary>
        /// List of all the criteria in this rule
        /// </summary>
        /// <value>The replacement checks.</value>
        IEnumerable<IConditionalCriterionDefinition<TModel, TInput>> Criteria { get; }

        /// <summary>
        /// Peforms the rule checking operation
        /// </summary>
        /// <returns>True iff all the conditional replacement checks were passed.</returns>
        RuleCheckResult Check(EvaluationContext<TModel, TInput> evaluationContext);
    }
}
