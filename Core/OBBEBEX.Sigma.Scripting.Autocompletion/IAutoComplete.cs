using System.Collections.Generic;
namespace OBBEBEX.Sigma.Scripting.Autocompletion
{
	public interface IAutoComplete
	{

		/// <summary>
		/// Evaluates the expression and returns all possible suggestions based on this expression.
		/// </summary>
		IEnumerable<ISymbol> GetCompletionAlternatives(string expression);

		/// <summary>
		/// Include namespaces in auto-completion results
		/// </summary>
		bool IncludeNamespaces { get; set; }

		/// <summary>
		/// No behaviour is shown for this flag. Only the interface declares it.
		/// </summary>
		bool AllowFullTypeNameResolution { get; set; }

		bool RestrictCompletions { get; set; }
	}
}
