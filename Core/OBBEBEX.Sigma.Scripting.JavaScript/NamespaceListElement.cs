using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;
using System.Collections.Generic;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
	/// <summary>
	/// List of namespaces
	/// </summary>
	public class NamespaceListElement : JavaScriptElement
	{
		private IScope _scope;

		/// <summary>
		///  Create list of namespaces element
		/// </summary>
		/// <param name="token">GOLD parser token</param>
		/// <param name="scope">Scope</param>
		public NamespaceListElement(Token token, IScope scope) : base(token)
		{
			// The scope is kept but not read again in this class.
			_scope = scope;
			NonterminalToken nlist = token as NonterminalToken;

			// Only the first child token is read, so the namespace text is taken from that
			// element's expression as parsed; any further tokens of the rule are not used here.
			JavaScriptElement nsElement = (JavaScriptElement)nlist.Tokens[0].UserObject;
			Namespace = nsElement.Expression;
		}

		#region Public

		/// <summary>
		/// Namespace string
		/// </summary>
		public string Namespace
		{
			get; private set;
		}

		#endregion
	}
}
