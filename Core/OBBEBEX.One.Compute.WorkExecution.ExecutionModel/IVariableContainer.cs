using System.Collections.Generic;

namespace OBBEBEX.One.Compute.WorkExecution.ExecutionModel
{
	/// <summary>
	/// Defines an interface for a context that captures and holds variables
	/// </summary>
	public interface IVariableContainer
	{
		/// <summary>
		/// Get all defined variables
		/// </summary>
		IEnumerable<Variable> Variables { get; }

		/// <summary>
		/// Access a named variable
		/// </summary>
		/// <param name="variableName">The named variable</param>
		/// <returns></returns>
		object this[string variableName] { get; set; }

		/// <summary>
		/// Check if a variable is defined
		/// </summary>
		/// <param name="variableName">The variable to seek</param>
		/// <param name="searchContextHierarchy">If true and if the current container not define the variable the parent hierarchy will be sought if that exists</param>
		/// <returns></returns>
		bool IsAssigned(string variableName, bool searchContextHierarchy = true);
	}
}
