/*
 * Runs a rule over a model together with its loads, in the same way as the single-type rule.
 * Criteria registered through DefineCriterion are wrapped in a CriterionProxy and kept in critera
 * in registration order, and Check evaluates only those whose Condition returns true. Each
 * applicable criterion contributes one result, and an exception from a criterion's Check becomes
 * an Error result instead of ending the run. When no criterion applies, the rule returns a result
 * with no criterion results.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.CodeCheck.Core.RuleModel
{
    public abstract class CodeCheckRule<TModel, TLoads> : RuleDefinition, IRule<TModel, TLoads>
    {
        /// <summary>
        /// Returns the proxy wrappers themselves; they forward every member to the wrapped
        /// criterion and add exception handling to Check.
        /// </summary>
        public IEnumerable<IConditionalCriterionDefinition<TModel, TLoads>> Criteria => critera;

        public virtual RuleCheckResult Check(EvaluationContext<TModel, TLoads> evaluationContext)
        {
            List<CriterionResult> results = new List<CriterionResult>();
            foreach (var crit in critera)
            {
                // Condition runs outside the proxy's try block, so an exception here propagates
                // out of Check.
                if (crit.Condition(evaluationContext))
                {
                    var result = crit.Check(evaluationContext);
                    results.Add(result);
                }
            }
            // For example, with three criteria whose conditions give true, false, true, the result
            // holds two criterion results, in that order.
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

        protected IConditionalCriterionDefinition<TModel, TLoads> DefineCriterion<T>() where T : IConditionalCriterionDefinition<TModel, TLoads>, new()
        {
            // The returned proxy is the same object stored in the list, so callers holding it get
            // the exception-catching Check.
            var criterion = new CriterionProxy(new T());
            critera.Add(criterion);
            return criterion;
        }

        /// <summary>
        /// Integrity confirmation when no criteria has been evaluated for a rule.
        /// </summary>
        /// <param name="ruleDefinition"></param>
        /// <returns></returns>
        private static RuleCheckResult NoCriteriaEvaluated(IRuleDefinition ruleDefinition)
        {
            return new RuleCheckResult(ruleDefinition);
        }

        private List<IConditionalCriterionDefinition<TModel, TLoads>> critera = new List<IConditionalCriterionDefinition<TModel, TLoads>>();

        /// <summary>
        /// Proxy class for catching exceptions within code of concrete Criterion definitions.
        /// </summary>
        private class CriterionProxy : IConditionalCriterionDefinition<TModel, TLoads>
        {
            private readonly IConditionalCriterionDefinition<TModel, TLoads> innerCriterion;

            internal CriterionProxy(IConditionalCriterionDefinition<TModel, TLoads> innerCriterion) => this.innerCriterion = innerCriterion;
            public string Id => innerCriterion.Id;
            public string Description => innerCriterion.Description;
            public string Reference => innerCriterion.Reference;
            public string EntityReference => innerCriterion.EntityReference;
            public IEnumerable<ICriterionDefinition> UsedCriteria => innerCriterion.UsedCriteria;
            public IEnumerable<VariableDefinition> VariableDefinitions => innerCriterion.VariableDefinitions;

            public VariableDefinition GetVariableDefinition(string name) => innerCriterion.GetVariableDefinition(name);

            public bool Condition(EvaluationContext<TModel, TLoads> evaluationContext) => innerCriterion.Condition(evaluationContext);

            public CriterionResult Check(EvaluationContext<TModel, TLoads> c)
            {
                try
                {
                    return innerCriterion.Check(c);
                }
                catch (Exception ex)
                {
                    // Catching Exception converts every failure into an Error result carrying the
                    // inner criterion and the message, so the remaining criteria still run.
                    return new CriterionResult(this.innerCriterion, ResultStatus.Error, ex.Message);
                }
            }

            internal IConditionalCriterionDefinition<TModel, TLoads> InnerCriterion => innerCriterion;

            public bool HasVariable(string name) => innerCriterion.HasVariable(name);
        }
    }
}
