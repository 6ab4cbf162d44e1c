/*
 * Runs a rule over a model by evaluating its criteria one by one and collecting their results.
 * Subclasses register criteria with DefineCriterion, which wraps each in a CriterionProxy and
 * appends it to critera. Check then walks that list in registration order, asks each criterion's
 * Condition whether it applies, and calls Check only on those that do. The proxy turns any
 * exception from a criterion's Check into an Error result, so one failing criterion does not stop
 * the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.CodeCheck.Core.RuleModel
{
    public abstract class CodeCheckRule<TModel> : RuleDefinition, IRule<TModel>
    {

        public virtual RuleCheckResult Check(EvaluationContext<TModel> evaluationContext)
        {
            List<CriterionResult> results = new List<CriterionResult>();
            // Only Check is guarded by the proxy; an exception thrown from Condition is not caught
            // here and leaves this method.
            foreach (var c in critera)
            {
                if (c.Condition(evaluationContext))
                {
                    CriterionResult result = c.Check(evaluationContext);
                    results.Add(result);
                }
            }
            // If every Condition returned false, or no criteria were defined, the result carries
            // the rule alone with no criterion results.
            if (results.Any())
            {
                return new RuleCheckResult(this, results);
            }
            else
            {
                // Empty list can indicate that no criteria has been evaluated for the rule.
                // Reasons: is not relevant or criteria has not yet been implemented
                return NoCriteriaEvaluated(this);
            }
        }

        /// <summary>
        /// Unwraps the proxies so callers see the criterion objects created by DefineCriterion
        /// rather than their wrappers.
        /// </summary>
        public IEnumerable<IConditionalCriterionDefinition<TModel>> Criteria => critera.OfType<CriterionProxy>().Select(p => p.InnerCriterion);

        protected IConditionalCriterionDefinition<TModel> DefineCriterion<T>() where T : IConditionalCriterionDefinition<TModel>, new()
        {
            // Each call creates a new instance, so calling it twice with the same T registers two
            // criteria that both run.
            var criterion = new CriterionProxy(new T());
            critera.Add(criterion);
            return criterion;
        }

        /// <summary>
        /// Integrity confirmation when no criteria has been evaluated for a rule.
        /// </summary>
        /// <param name="ruleDefinition"></param>
        /// <returns></returns>
        public static RuleCheckResult NoCriteriaEvaluated(IRuleDefinition ruleDefinition)
        {
            return new RuleCheckResult(ruleDefinition);
        }

        private List<IConditionalCriterionDefinition<TModel>> critera = new List<IConditionalCriterionDefinition<TModel>>();

        /// <summary>
        /// Proxy class for catching exceptions within code of concrete Criterion definitions.
        /// </summary>
        private class CriterionProxy : IConditionalCriterionDefinition<TModel>
        {
            private readonly IConditionalCriterionDefinition<TModel> innerCriterion;

            internal CriterionProxy(IConditionalCriterionDefinition<TModel> innerCriterion) => this.innerCriterion = innerCriterion;
            public string Id => innerCriterion.Id;
            public string Description => innerCriterion.Description;
            public string Reference => innerCriterion.Reference;
            public string EntityReference => innerCriterion.EntityReference;
            public IEnumerable<ICriterionDefinition> UsedCriteria => innerCriterion.UsedCriteria;
            public IEnumerable<VariableDefinition> VariableDefinitions => innerCriterion.VariableDefinitions;

            public VariableDefinition GetVariableDefinition(string name) => innerCriterion.GetVariableDefinition(name);

            public bool Condition(EvaluationContext<TModel> evaluationContext) => innerCriterion.Condition(evaluationContext);

            public CriterionResult Check(EvaluationContext<TModel> c)
            {
                try
                {
                    return innerCriterion.Check(c);
                }
                catch (Exception ex)
                {
                    // The error result names the inner criterion, not the proxy, and keeps only
                    // the exception message.
                    return new CriterionResult(this.innerCriterion, ResultStatus.Error, ex.Message);
                }
            }

            internal IConditionalCriterionDefinition<TModel> InnerCriterion => innerCriterion;

            public bool HasVariable(string name) => innerCriterion.HasVariable(name);
        }
    }
}
