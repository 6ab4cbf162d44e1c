using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace MELVENIX.Sesam.CodeCheck.Core.RuleModel
{
    /// <summary>
    /// Represents the outcome of evaluating of a criterion on a given EvaluationContext
    /// </summary>
    [DataContract]
    public struct CriterionResult
    {
        /// <summary>
        /// Backing field for Reference. The getter prefers the criterion's own reference and falls
        /// back to this field, for example after deserialization.
        /// </summary>
        private string reference;
        private string entityReference;
        /// <summary>
        /// Process-wide switch. When true, RecordVariableValue and RecordVariableVector drop values
        /// for every result on every thread.
        /// </summary>
        public static bool SuppressIntermediateResults = false;

        /// <summary>
        /// Results built here have null Variables and VariableVectors, so TryGet and
        /// HasVariableRecord return false on them. Utilization is unchecked (NaN usage factor), and
        /// IsSatisfied is false whatever the status.
        /// </summary>
        internal CriterionResult(ICriterionDefinition criterionDefinition, ResultStatus resultStatus, string message)
        {
            this.reference = null;
            this.Variables = null;
            this.VariableVectors = null;
            this.entityReference = criterionDefinition.EntityReference;
            Utilization = new Utilization();
            IsSatisfied = false;
            RelevantCriterionResults = Array.Empty<CriterionResult>();
            Criterion = criterionDefinition;
            CriterionId = criterionDefinition.Id;
            ResultStatus = resultStatus;
            Message = message;

        }


        /// <summary>
        /// Combines multiple check results into a new check result
        /// </summary>
        /// <param name="andor">Determines if this result is the logical AND or OR of the input results</param>
        /// <param name="relevantResults">The input results</param>
        public CriterionResult(CriterionType andor, ICriterionDefinition criterionDefinition, params CriterionResult[] relevantResults) : this(andor, criterionDefinition, new Utilization(), relevantResults) { }


        /// <summary>
        /// With And, an empty relevantResults gives IsSatisfied true (All over nothing). With Or,
        /// it gives false (Any over nothing). A null array throws ArgumentNullException.
        /// </summary>
        public CriterionResult(CriterionType andor, ICriterionDefinition criterionDefinition, Utilization utilization, params CriterionResult[] relevantResults)
        {
            this.reference = null;
            Variables = new Dictionary<string, double>();
            VariableVectors = new Dictionary<string, double[]>();
            Criterion = criterionDefinition;
            CriterionId = Criterion.Id;
            this.entityReference = criterionDefinition.EntityReference;
            Utilization = utilization;
            RelevantCriterionResults = relevantResults;
            ResultStatus = ResultStatus.Ok;
            Message = string.Empty;
            if (andor is CriterionType.And or CriterionType.CriteriaSet)
            {
                IsSatisfied = RelevantCriterionResults?.All(r => r.IsSatisfied) ?? throw new ArgumentNullException(nameof(relevantResults));
            }
            else if (andor == CriterionType.Or)
            {
                IsSatisfied = RelevantCriterionResults?.Any(r => r.IsSatisfied) ?? throw new ArgumentNullException(nameof(relevantResults));
            }
            else
            {
                IsSatisfied = utilization.IsSatisfied();
            }
        }

        public CriterionResult(CriterionType andor, ICriterionDefinition criterionDefinition, Utilization utilization, string entityReference, params CriterionResult[] relevantResults) : this(andor, criterionDefinition, utilization, relevantResults)
        {
            this.entityReference = entityReference;
        }

        /// <summary>
        /// Constructs a check result based on a utilization measure
        /// </summary>
        /// <param name="criterionDefinition"></param>
        /// <param name="utilization"></param>
        public CriterionResult(ICriterionDefinition criterionDefinition, Utilization utilization)
        {
            this.reference = null;
            Variables = new Dictionary<string, double>();
            VariableVectors = new Dictionary<string, double[]>();
            Criterion = criterionDefinition;
            CriterionId = Criterion.Id;
            this.entityReference = criterionDefinition.EntityReference;
            Utilization = utilization;
            // An unchecked utilization has a NaN usage factor, and NaN <= 1.0 is false, so it
            // counts as not satisfied.
            IsSatisfied = utilization.IsSatisfied();
            RelevantCriterionResults = null;
            ResultStatus = ResultStatus.Ok;
            Message = string.Empty;
        }

        /// <summary>
        /// Copy constructor. Creates a shallow copy of the given criterion result
        /// </summary>
        /// <param name="result"></param>
        public CriterionResult(CriterionResult result)
        {
            // A struct constructor must assign every field before it may call property setters, so
            // the fields are zeroed first and then overwritten below.
            this.reference = null;
            this.entityReference = null;
            this.IsSatisfied = false;
            // Shallow copy: the variable dictionaries and the relevant-results array are shared
            // with the source, so recording into one shows in both.
            Variables = result.Variables;
            VariableVectors = result.VariableVectors;
            Criterion = result.Criterion;
            CriterionId = result.CriterionId;
            Utilization = result.Utilization;
            RelevantCriterionResults = result.RelevantCriterionResults;
            ResultStatus = result.ResultStatus;
            Message = result.Message;
            // Reference reads the criterion's reference first. The stored field matters only when
            // Criterion is null.
            this.Reference = result.Reference;
            this.EntityReference = result.EntityReference;
            this.IsSatisfied = result.IsSatisfied;
        }

        public Utilization Utilization { get; set; }

        /// <summary>
        /// The criterion definition that defines what is checked with this result.
        /// </summary>
        public readonly ICriterionDefinition Criterion { get; }

        /// <summary>
        /// Unique identifier of the criterion that was checked.
        /// </summary>
        [DataMember]
        public string? CriterionId { get; private set; }


        /// <summary>
        /// Reference to Design Code document or other literature where the criterion is described.
        /// </summary>
        [DataMember]
        public string? Reference { get => Criterion?.Reference ?? reference; private set => reference = value; }


        /// <summary>
        /// If the criterion relates to component or system in a model, this property is and identifier of that component in the model.
        /// </summary>
        [DataMember]
        public string EntityReference { get => entityReference ?? Criterion?.EntityReference; private set => entityReference = value; }

        /// <summary>
        /// True if this criterion results states that the model is satisfying  this criterion (within the given tolerance)
        /// </summary>
        [DataMember]
        public bool IsSatisfied { get; private set; }

        /// <summary>
        /// The result status of checking this criterion. 
        /// If the status is anything other than Ok, an error occurred that prevented the criterion from being checked or which occured during checking
        /// </summary>
        [DataMember]
        public ResultStatus ResultStatus { get; set; }



        /// <summary>
        /// Message relating to the result status of the check, for example an error description
        /// </summary>
        [DataMember]
        public string Message { get; set; }



        /// <summary>
        /// The value component of the utilization.
        /// </summary>
        /// <value>The value.</value>
        public double Value => Utilization.Value;

        /// <summary>
        /// The limit  component of the utilization
        /// </summary>
        /// <value>The limit.</value>
        public double Limit => Utilization.Limit;

        /// <summary>
        /// The usage factor component of the utilization
        /// </summary>
        [DataMember]
        public double UsageFactor { get => Utilization.UsageFactor; private set { } }

        /// <summary>
        /// The identifier of the capacity model, if the utilization was provided
        /// </summary>
        /// <value>The capacity model identifier.</value>
        [DataMember]
        public string? CapacityModelId { get => Utilization.CapacityModelId; private set { } }


        /// <summary>
        /// Often, a sub-criterion is used ot determine the value of a criterion. This dictionary contains the recorded value,
        /// keyed by the criterion id
        /// </summary>
        [DataMember]
        public Dictionary<string, double>? Variables { get; set; }


        [DataMember]
        public Dictionary<string, double[]>? VariableVectors { get; set; }

        /// <summary>
        /// Composite criteria can contain a list of relevant criterion results as context.
        /// </summary>
        [DataMember]
        public CriterionResult[]? RelevantCriterionResults { get; set; }


        /// <summary>
        /// Recursively merges this result's variables with those of all nested results. Each name
        /// is resolved against the criterion of the result that recorded it.
        /// </summary>
        public IEnumerable<(VariableDefinition, double)> RecordedVariables
        {
            get
            {
                var criterion = Criterion;
                IEnumerable<(VariableDefinition, double)> variables = (criterion == null ? null : Variables?.Select(v => (criterion.GetVariableDefinition(v.Key), v.Value))) ?? Enumerable.Empty<(VariableDefinition, double)>();
                if (RelevantCriterionResults != null)
                {
                    foreach (var r in RelevantCriterionResults)
                    {
                        // Union drops exact duplicate pairs only. VariableDefinition does not
                        // override equality, so pairs are equal only if they share the same
                        // definition instance and the same value. The sequence is lazy and
                        // re-walks the tree on each enumeration.
                        variables = variables.Union(r.RecordedVariables);
                    }
                }

                return variables;
            }
        }
        public IEnumerable<(VariableDefinition, double[])> RecordedVectors
        {
            get
            {
                var criterion = Criterion;
                IEnumerable<(VariableDefinition, double[])> vectors = (criterion == null ? null : VariableVectors?.Select(v => (criterion.GetVariableDefinition(v.Key), v.Value))) ?? Enumerable.Empty<(VariableDefinition, double[])>();
                if (RelevantCriterionResults != null)
                {
                    foreach (var r in RelevantCriterionResults)
                    {
                        // Arrays compare by reference here, so equal-content vectors from
                        // different arrays are both kept.
                        vectors = vectors.Union(r.RecordedVectors);
                    }
                }

                return vectors;
            }
        }
        public void RecordVariableValue(ScalarVariableDefinition variable, double value)
        {
            if (SuppressIntermediateResults)
            {
                return;
            }

            // Overwrites any earlier value under the same name. It throws if this result was built
            // by the internal status constructor, where Variables is null.
            Variables![variable.VariableName] = value;
        }

        public void RecordVariableVector(VariableDefinition variable, double[] vector)
        {
            if (SuppressIntermediateResults)
            {
                return;
            }

            VariableVectors![variable.VariableName] = vector;
        }

        public bool HasVariableRecord(string variableName)
        {
            return Variables?.ContainsKey(variableName) ?? false;
        }

        public bool TryGetVariableValue(VariableDefinition variable, out double value)
        {
            return TryGetVariableValue(variable.VariableName, out value);
        }

        public bool TryGetVariableValue(string variableName, out double value)
        {

            value = double.NaN;
            // When the dictionary exists but lacks the name, TryGetValue sets value to 0. NaN
            // remains only when Variables is null.
            return this.Variables?.TryGetValue(variableName, out value) ?? false;
        }


        public bool TryGetVariableVector(VariableDefinition variable, out double[]? value)
        {
            return TryGetVariableVector(variable.VariableName, out value);
        }

        public bool TryGetVariableVector(string variableName, out double[]? value)
        {
            value = null;
            // Same as the scalar case: a miss gives null either way.
            return this.VariableVectors?.TryGetValue(variableName, out value) ?? false;
        }
    }
}
