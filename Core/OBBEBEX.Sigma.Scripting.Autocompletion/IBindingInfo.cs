using System;
using System.Xml.Linq;

namespace OBBEBEX.Sigma.Scripting.Autocompletion
{
	/// <summary>
	/// The SymbolType defines the .NET type in which the completion member was found.
	/// </summary>
	public enum SymbolType
	{
		/// <summary>
		/// Mirrors the kinds of reflection target that BindingInfo handles, plus script-only kinds.
		/// </summary>
		Namespace,

		Type,

		Property,

		Field,

		Method,

		Variable,

		Keyword,

		Constructor,
	}

	/// <summary>
	/// Read-only view of one candidate binding for a symbol. All text members may be null when
	/// nothing could be derived.
	/// </summary>
	public interface IBindingInfo
	{
		SymbolType Type { get; }

		Object Binding { get; }

		/// <summary>
		/// The raw doc element
		/// </summary>
		XElement DocElement { get; }

		string ShortDescription { get; }

		string Details { get; }
	}
}
