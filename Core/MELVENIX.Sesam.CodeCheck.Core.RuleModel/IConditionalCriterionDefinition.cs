namespace MELVENIX.Sesam.CodeCheck.Core.RuleModel
{
    /// <summary>
    /// A condition involves some entity or group of entities in the checking model where a criterion should be checked, and conditions for checking the criterion.
    /// It also produces the outcome in the form of a CriterionResult. For example "all beams whose weight is larger than 10 kg should have 3 stiffeners".
    /// The criterion is "all beams should have 3 stiffeners", in the condition here is "all beams whose weight is larger than 10 kg". For a different condition, such as "all beams wider than 10 cm".
    /// the criterion to test would be the same.
    ///
    /// A criterion definition may depend on an an evaluation context holding input data, whereas the criterion result that is produced
    /// is independent of input data.
    ///
    /// If a criterion result is a reference to a criterion definition with a specific evaluation context, it is not independent
    /// from the context since it can at a later stage be queried with respect to context information.
    ///
    /// To write a criterion, the CriterionDefinition class should be extended and required analyses can be performed in
    /// by the PerformAnalysis method.
    ///  </summary>
    public interface IConditionalCriterionDefinition<TModel> : ICriterionDefinition
    {

        /// <summary>
        /// Returns true iff this criterion applies to a full internal model
        /// </summary>
        /// <param name="c">Evaluation context with external load and full internal model information</param>
        /// <returns>True if this criterion applies to this model and should be checked to find the criterion result</returns>
        bool Condition(EvaluationContext<TModel> c);

        /// <summary>
        /// Checks whether the evaluation context fulfils the criterion
        /// with respect to the capacity model
        /// </summary>
        /// <param name="c">Information about the input and structural model</param>
        /// <returns>Result indicating whether the criterion is satisfied and if supported, a utilization and if no value, to which criterion results this criterion relates</returns>
        CriterionResult Check(EvaluationContext<TModel> c);
    }



    /// <summary>
    /// A condition involves some entity or group of entities in the checking model where a criterion should be checked, and conditions for checking the criterion.
    /// It also produces the outcome in the form of a CriterionResult. For example "all beams whose weight is larger than 10 kg should have 3 stiffeners".
    /// The criterion is "all beams should have 3 stiffeners", in the condition here is "all beams whose weight is larger than 10 kg". For a different condition, such as "all beams wider than 10 cm".
    /// the criterion to test would be the same.
    ///
    /// A criterion definition may depend on an an evaluation context holding input data, whereas the criterion result that is produced
    /// is independent of input data.
    ///
    /// If a criterion result is a reference to a criterion definition with a specific evaluation context, it is not independent
    /// from the context since it can at a later stage be queried with respect to context information.
    ///
    /// To write a criterion, the CriterionDefinition class should be extended and required analyses can be performed in
    /// by the PerformAnalysis method.
    ///  </summary>
    public interface IConditionalCriterionDefinition<TModel, TLoads> : ICriterionDefinition
    {
        /// <summary>
        /// Decides whether Check should run for this context. Callers are expected to test it
        /// first.
        /// </summary>
        bool Condition(EvaluationContext<TModel, TLoads> evaluationContext);
        /// <summary>
        /// Checks whether the evaluation context fulfils the criterion
        /// with respect to the capacity model
        /// </summary>
        /// <param name="c">Information about the input and structural model</param>
        /// <returns>Result indicating whether the criterion is satisfied and if supported, a utilization and if no value, to which criterion results this criterion relates</returns>
        CriterionResult Check(EvaluationContext<TModel, TLoads> c);
    }
}
