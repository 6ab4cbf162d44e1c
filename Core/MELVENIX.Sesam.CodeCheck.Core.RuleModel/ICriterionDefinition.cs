using System.Collections.Generic;

namespace MELVENIX.Sesam.CodeCheck.Core.RuleModel
{
    /// <summary>
    /// Defines an interface for criterion initialization independent of the crtierion type parameters 
    /// </summary>
    public interface ICriterionDefinition
    {
        /// <summary>
        /// The unique identifier of the criterion
        /// </summary>
        /// <value>The identifier.</value>
        string Id { get; }


        /// <summary>
        /// A human readable textual description of the criterion 
        /// </summary>
        /// <value>The description.</value>
        string Description { get; }


        /// <summary>
        /// A reference to the secion in the design code document or literature
        /// </summary>
        /// <value>The reference.</value>
        string Reference { get; }

        /// <summary>
        /// if the this criterion relates to a specific modle entity known to CodeCheckIt, this contais the unique identifier of that entity
        /// </summary>
        /// <value>The entity reference.</value>
        string EntityReference { get; }


        /// <summary>
        /// All criteria that are referenced inside the permformAnalysis of this criterion, typically criteria that are wrapped in CriterionProxies.
        /// </summary>
        /// <value>The used criteria.</value>
        IEnumerable<ICriterionDefinition> UsedCriteria { get; }

        /// <summary>
        /// Defines and returns the variable definition with a specific name
        /// </summary>
        /// <param name="name">Name.</param>
        VariableDefinition GetVariableDefinition(string name);

        /// <summary>
        /// True if this criterion has a variable with the given name
        /// </summary>
        /// <param name="name">Name.</param>
        bool HasVariable(string name);

        /// <summary>
        /// All variables  that  can be recorded via this criterion result
        /// </summary>
        /// <value>The variable definitions.</value>
        IEnumerable<VariableDefinition> VariableDefinitions { get; }
        

    }
}
