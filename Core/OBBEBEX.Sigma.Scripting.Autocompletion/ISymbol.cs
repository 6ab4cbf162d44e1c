using System.Collections.Generic;
namespace OBBEBEX.Sigma.Scripting.Autocompletion
{
	/// <summary>
	/// This enumeration defines the context for what type of data to complete at this time.
	/// </summary>
	public enum CompletionContext
	{
		/// <summary>
		/// Unknown context
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Begin suggest members
		/// </summary>
		BeginMember,

		/// <summary>
		/// Incomplete member name
		/// </summary>
		IncompleteMember,

		/// <summary>
		/// Function invoke
		/// </summary>
		BeginInvoke,

		/// <summary>
		/// Next invoke parameter
		/// </summary>
		BeginNewArg,

		/// <summary>
		/// End current invoke
		/// </summary>
		EndInvoke,

		/// <summary>
		/// Array/Dictionary indexer
		/// </summary>
		BeginIndexer,

		/// <summary>
		/// Close current indexer
		/// </summary>
		EndIndexer,
	}

	public interface ISymbol
	{
		/// <summary>
		/// The symbol identifier
		/// </summary>
		string Id { get; }

		/// <summary>
		/// The Symbol constructor sets this to Unknown until it is assigned.
		/// </summary>
		CompletionContext ExpressionCompletionContext { get; }

		/// <summary>
		/// Zero-based index of the argument being completed. The constructor sets it to zero.
		/// </summary>
		int NextArg { get; }

		IEnumerable<IBindingInfo> Bindings { get; }

		/// <summary>
		/// Lets callers spot overloads or ambiguous names without enumerating Bindings.
		/// </summary>
		bool HasMultipleBindings { get; }

		SymbolType Type { get; }
	}
}
