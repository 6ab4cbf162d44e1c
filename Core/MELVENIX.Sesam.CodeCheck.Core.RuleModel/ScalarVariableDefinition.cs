using System;

namespace MELVENIX.Sesam.CodeCheck.Core.RuleModel
{
    /// <summary>
    /// Variable definition for scalar variables that have a unit
    /// </summary>
    public class ScalarVariableDefinition : VariableDefinition
    {
        /// <summary>
        /// Always typed as double. Only code in this assembly can create one.
        /// </summary>
        internal ScalarVariableDefinition(string variableName, string description, string unit) : base (variableName, description, typeof(Double))
        {
            Unit = unit;
        }

        /// <summary>
        /// The unit of measurement for measuring this variable
        /// </summary>
        /// <value>The unit.</value>
        public string Unit { get; }
    }
}
