namespace MELVENIX.Sesam.CodeCheck.Core
{
    /// <summary>
    /// Read-only view of a rule. RuleCheckResult copies RuleId from it and reads Reference through
    /// it.
    /// </summary>
    public  interface IRuleDefinition
    {

        /// <summary>
        /// Unique id for the rule
        /// </summary>
        /// <value>The rule identifier.</value>
        string RuleId { get; }

        /// <summary>
        /// Human readable description of the rule
        /// </summary>
        /// <value>The description.</value>
        string Description { get;  }

        /// <summary>
        /// Reference to Design Code document or other literature where the rule is described.
        /// </summary>
        /// <value>The document reference.</value>
        string Reference { get;  }
    }
}
