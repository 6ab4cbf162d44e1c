using System.Runtime.Serialization;


namespace MELVENIX.Sesam.CodeCheck.Core.RuleModel
{
    /// <summary>
    /// Represents the utilization of some supply with respect to the available supply, or some criterion representing that criterion.
    /// For example, how much of the available bolt-section yield stress is mobilized, how close is the elastic buckling stress to the yield stress,
    /// to what degree is a stiffener buckling?
    ///
    /// This is also known as the usage factor
    /// </summary>
    [DataContract]
    public struct Utilization
    {

        /// <summary>
        /// Not a DataMember, so the definition is lost on serialization while CriterionId is kept
        /// as an id.
        /// </summary>
        private readonly ICriterionDefinition criterionDefinition;

        /// <summary>
        /// Initializes a new Utilization struct where the utilization is not yet checked or where no value or limit is relevant
        /// </summary>
        public Utilization() : this(double.NaN, null)
        {
            Checked = false;
        }


        /// <summary>
		/// Initializes a new instance of the <see cref="Utilization"/> struct where the limit is 1.0 (100%) and the utilization is given by a usage factor
		/// </summary>
		public Utilization(double usageFactor, ICriterionDefinition? criterion = null, string? capacityModelId = null) 
		{
			// The limit is fixed at 1, so a usage factor of 0.8 is stored as Value 0.8, Limit 1.
			criterionDefinition = criterion;
			CapacityModelId = capacityModelId;
		    CriterionId = criterion?.Id;
            Checked = true;

			UsageFactor = usageFactor;
            Value = usageFactor;
            Limit = 1;
        }



        /// <summary>
		/// Initializes a new instance of the <see cref="Utilization"/> struct with a value, limit and usage factor computed as value divided by limit.
		/// </summary>
		public Utilization(double value, double limit, ICriterionDefinition? criterion = null, string? capacityModelId = null)
		{
			criterionDefinition = criterion;
			CapacityModelId = capacityModelId;
		    CriterionId = criterion?.Id;
            Checked = true;
            // Example: 150 / 200 gives 0.75. A limit of 0 gives Infinity (not satisfied), or NaN
            // when the value is also 0.
            UsageFactor = value / limit;
            Value = value;
            Limit = limit;
        }

        /// <summary>
        /// The limit of the criterion being checked
        /// </summary>
        /// <value>The limit.</value>
        public double Limit { get; }

        /// <summary>
        /// The capacity 
        /// </summary>
        /// <value>The value.</value>
        public double Value { get; }


        /// <summary>
        /// True if this instance is being checked and has a value. False if no value is relevant or the utilization not yet checked
        /// </summary>
        /// <value><c>true</c> if has value; otherwise, <c>false</c>.</value>
        public bool HasValue => Checked && !double.IsNaN(UsageFactor);

        /// <summary>
        /// The unique identifier of the criterion to which this utilization relates
        /// </summary>
        /// <value>The criterion identifier.</value>
        [DataMember]
        public string? CriterionId { get; private set; }


        /// <summary>
        /// The full criterion definition of the criterion to which this utilization relates
        /// </summary>
        /// <value>The criterion definition.</value>
        public ICriterionDefinition? CriterionDefinition => criterionDefinition;

        /// <summary>
        /// Gets or sets the capacity model identifier. Null if not relevant or not yet assigned
        /// </summary>
        /// <value>The capacity model identifier.</value>
        [DataMember]
        public string? CapacityModelId { get; set; }

        /// <summary>
        /// Gets the value/capacity ratio of the utilization.
        /// </summary>
        /// <value>The usage factor.</value>
        [DataMember]
        public double UsageFactor { get; private set; }


        /// <summary>
        /// False only for the parameterless constructor or default.
        /// </summary>
        public bool Checked { get; }

        /// <summary>
        /// True if the utilization value/capacity is less than or equal to 1. False if no value is relevant or the utilization not yet checked
        /// </summary>
        /// <returns><c>true</c>, if satisfied was ised, <c>false</c> otherwise.</returns>
        public bool IsSatisfied() => Checked && UsageFactor <= 1.0;

    }
}
