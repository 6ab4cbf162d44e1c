namespace MELVENIX.Sesam.CodeCheck.Core.RuleModel
{
    /// <summary>
    /// Settable base for rule definitions; the properties have no defaults and stay null until
    /// assigned.
    /// </summary>
    public abstract class RuleDefinition : IRuleDefinition
    {
         /// <summary>
        /// Unique id for the rule
        /// </summary>
        /// <value>The rule identifier.</value>
        public string RuleId { get; set; }

        /// <summary>
        /// Human readable description of the rule
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Reference to Design Code document or other literature where the rule is described.
        /// </summary>
        /// <value>The document reference.</value>
        public string Reference { get;  set; }
    }
    
}
