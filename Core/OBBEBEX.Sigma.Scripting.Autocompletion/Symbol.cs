using System;
using System.Collections.Generic;

namespace OBBEBEX.Sigma.Scripting.Autocompletion
{
	/// <summary>
	/// This class represents a member-path, i.e. "console.stdin.readln" would be represented by three instances:
	/// "console", which when evaluated represents the .NET type "DataGate.CmdLine.Console"
	/// "stdin", when evaluated represents the CLI property "CliConsole.StdIn"
	/// readln, when evaluted represents the CLI method "Console.TextReader.ReadLine()"
	/// 
	/// In the context of an auto-completion scenario:
	/// Members of context "BeginMember" represent requests for auto-member suggestions,
	/// i.e. "console|" or "console." will give proposals "StdIn", "StdOut", "Clear" etc.
	/// </summary>
	public class Symbol : ISymbol
	{
		/// <summary>
		/// Holds every binding in the order it was added. Duplicates are kept.
		/// </summary>
		List<IBindingInfo> _multipleBindings = new List<IBindingInfo>();

		internal Symbol()
		{
			ExpressionCompletionContext = CompletionContext.Unknown;
			// Argument positions start at zero.
			NextArg = 0;
		}

		/// <summary>
		/// The symbol identifier
		/// </summary>
		public string Id { get; set; }

		public CompletionContext ExpressionCompletionContext { get; internal set; }

		public int NextArg { get; internal set; }

		public IEnumerable<IBindingInfo> Bindings { get { return _multipleBindings; } }

		internal void AddBinding(Object binding, SymbolType symbolType)
		{
			_multipleBindings.Add(new BindingInfo(binding, symbolType));
		}

		/// <summary>
		/// True only for two or more bindings, so a single binding counts as unambiguous.
		/// </summary>
		public bool HasMultipleBindings { get {return _multipleBindings.Count > 1;} }
		
		public SymbolType Type { get; internal set; }

		public override string ToString()
		{
			return Id;
		}
	}
}
