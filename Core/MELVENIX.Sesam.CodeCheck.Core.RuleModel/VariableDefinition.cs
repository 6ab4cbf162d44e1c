using System;

namespace MELVENIX.Sesam.CodeCheck.Core.RuleModel
{
    /// <summary>
    /// Defines a variable that can be computed in a criterion evaluation
    /// </summary>
    public class VariableDefinition
    {
        internal VariableDefinition(string variableName, string description, Type? variableType = null)
        {
            this.VariableName = variableName;
            this.Description = description;
            this.VariableType = variableType ?? typeof(double);
        }

        /// <summary>
        /// Without a name, the variable is called after its type, as the parameterless TryGetObject
        /// of the evaluation contexts looks it up.
        /// </summary>
        public static VariableDefinition DefineTypedVariable<T>(string? variableName = null, string? description = null)
        {
            return new VariableDefinition(variableName ?? typeof(T).Name, description ?? string.Empty, typeof(T));
        }


        /// <summary>
        /// The name of the variable
        /// </summary>
        public string VariableName { get; }

        /// <summary>
        /// Description of the variable
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// The variable data type
        /// </summary>
        public Type VariableType { get; }
    }
}
