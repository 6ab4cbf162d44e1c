/*
 * Collects the namespace names under the statement's third child when the statement is parsed.
 * Evaluate adds each one not yet present to the scope's UsingNamespaces, so repeats are skipped.
 * It changes the scope captured at construction, not the context passed in, and returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
	public class UseNamespaceStatement : JavaScriptElement
	{
		private IScope _scope;
		private List<string> _namespaces;

		public UseNamespaceStatement(Token token, IScope scope)
			: base(token)
		{
			_scope = scope;

			var eList = new List<ScriptElement>();
			(((token as NonterminalToken).Tokens[2]).UserObject as JavaScriptElement).FindElements(eList, e => e is NamespaceListElement, true);
			_namespaces = eList.Select(e => (e as NamespaceListElement).Namespace).ToList();
		}

		public override object Evaluate(IContext context, object input)
		{
			foreach (var n in _namespaces)
			{
				if (!_scope.UsingNamespaces.Contains(n))
				{
					_scope.UsingNamespaces.Add(n);
				}
			}

			return null;
		}
	}
}
