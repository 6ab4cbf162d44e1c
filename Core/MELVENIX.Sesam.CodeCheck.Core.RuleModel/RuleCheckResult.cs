using System.Collections.Generic;
using System.Linq;

using MELVENIX.Sesam.CodeCheck.Core.Extensions;

using System.Runtime.Serialization;

namespace MELVENIX.Sesam.CodeCheck.Core.RuleModel
{
    /// <summary>
    /// Represents the outcome of evaluating a rule on a given evaluation context
    /// </summary>
    [DataContract]
    public struct RuleCheckResult
    {
        private string reference;
        private string maxUfCriterionId;
        /// <summary>
        /// Constructs a rule check result from the given information
        /// </summary>
        /// <param name="ruleDefinition">The RuleDefinition that was checked</param>
        /// <param name="criteriaResults">The criteria check results</param>
        public RuleCheckResult(IRuleDefinition ruleDefinition, IEnumerable<CriterionResult> criteriaResults)
        {
            // A struct constructor must assign all fields before the properties are read below.
            reference = null;
            maxUfCriterionId = null;
            RuleDefinition = ruleDefinition;
            CriteriaResults = criteriaResults?.ToArray();
            // A null input gives IsSatisfied false and Checked false. An empty input gives
            // IsSatisfied true (All over nothing) and Checked true.
            IsSatisfied = CriteriaResults?.All(cr => cr.IsSatisfied) ?? false;
            RuleId = RuleDefinition.RuleId;
            Checked = CriteriaResults != null;

            // For a composite result, the highest usage factor may sit in a child. The parent wins
            // only if strictly greater, so on a tie the child is reported.
            MaxUfCriterionResult = CriteriaResults?.Select(cr =>
            {
                if (cr.RelevantCriterionResults != null)
                {
                    var maxSubCriterion = cr.RelevantCriterionResults.FindMaximum(rcr => rcr.UsageFactor);

                    return cr.UsageFactor > maxSubCriterion.UsageFactor ? cr : maxSubCriterion;
                }
                else
                {
                    return cr;
                }
            }).FindMaximum(cr => cr.UsageFactor) ?? default;
        }

        /// <summary>
        /// A rule for which no criterion was evaluated: not checked, not satisfied.
        /// </summary>
        public RuleCheckResult(IRuleDefinition ruleDefinition) : this(ruleDefinition, null) { }

        /// <summary>
        /// Copy constructor. Creates a shallow copy of the given rule check result
        /// </summary>
        /// <param name="result">The rule check result to copy </param>
        public RuleCheckResult(RuleCheckResult result)
        {
            // All fields are assigned before the Reference setter runs, as struct constructors
            // require.
            reference = null;
            maxUfCriterionId = null;
            IsSatisfied = false;
            Checked = false;
            RuleDefinition = result.RuleDefinition;
            CriteriaResults = result.CriteriaResults;
            RuleId = result.RuleId;
            MaxUfCriterionResult = result.MaxUfCriterionResult;
            Reference = result.Reference;
            IsSatisfied = result.IsSatisfied;
            Checked = result.Checked;
        }

        /// <summary>
        /// The RuleDefinition that was checked
        /// </summary>
        /// <value>The rule definition.</value>
        public readonly IRuleDefinition RuleDefinition { get; }

        /// <summary>
        /// The unique identifier for the rule that was checked (same as <code>RuleDefinition.RuleId</code>)
        /// </summary>
        /// <value>The rule identifier.</value>
        [DataMember]
        public string? RuleId { get; private set; }


        /// <summary>
        /// Reference to Design Code document or other literature where the rule is described.
        /// </summary>
        [DataMember]
        public string? Reference { get => this.RuleDefinition?.Reference ?? reference; private set => reference = value; }

        /// <summary>
        /// True if all the evaluated criteria results indicate that the model is satisfying the rule (within the given tolerance)
        /// </summary>
        [DataMember]
        public bool IsSatisfied { get; private set; }

        /// <summary>
        /// True if the rule has been fully checked. False may indicate that a checking error occured. 
        /// </summary>
        [DataMember]
        public bool Checked { get; private set; }

        /// <summary>
        /// The results of evaluating each of the criteria in the rule
        /// </summary>
        [DataMember]
        public CriterionResult[]? CriteriaResults { get; set; }

        public readonly CriterionResult MaxUfCriterionResult { get; }
        /// <summary>
        /// identifier of the criterion with the highest usage factor
        /// </summary>
        [DataMember]
        public string? MaxUfCriterionId
        {
            // Falls back to the stored field, which only the private setter (used by
            // serialization) fills.
            get => MaxUfCriterionResult.CriterionId ?? maxUfCriterionId;
            private set => maxUfCriterionId = value;
        }

        /// <summary>
        /// The identifier of the capacity model used for the criterion with the highest usage factor
        /// </summary>
        /// <value>The max uf capacity model identifier.</value>
        public string? MaxUfCapacityModelId => MaxUfCriterionResult.CapacityModelId;

        /// <summary>
        /// The highest usage factor of the criterion results
        /// </summary>
        /// <value>The usage factor.</value>
        public double MaxUsageFactor => MaxUfCriterionResult.UsageFactor;

        /// <summary>
        /// Gets the result status of checking the rule. If all criteria results have result status Ok, the rule result is Ok. 
        /// </summary>
        /// <value>The result status.</value>
        public ResultStatus ResultStatus
        {
            // Precedence: all Ok gives Ok, any Error gives Error, otherwise Warning. An empty
            // CriteriaResults gives Ok.
            get
            {
                if (CriteriaResults == null)
                {
                    return ResultStatus.Error;
                }
                if (CriteriaResults.All(cr => cr.ResultStatus == ResultStatus.Ok))
                {
                    return ResultStatus.Ok;
                }
                else if (CriteriaResults.Any(cr => cr.ResultStatus == ResultStatus.Error))
                {
                    return ResultStatus.Error;
                }
                return ResultStatus.Warning;
            }
        }
    }
}
