/*
 * Handles a var statement with an optional attribute prefix. When the attribute text is public,
 * the constructor marks every nested VariableDeclarationElement public. EvaluateLiteral and
 * ToScript write the statement back out as the attributes, a space, var, the declaration list and
 * a closing semicolon.
 */
using System.Text;
using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    public class VariableStatementElement : JavaScriptElement
	{
		private JavaScriptElement _attributesElement;
		private JavaScriptElement _prefixElement;

        public VariableStatementElement(Token token, IScope scope)
			: base(token)
		{
			var tk = token as NonterminalToken;
			_prefixElement = tk.Tokens[0].UserObject as JavaScriptElement;

            // scan attribute list for 'public' - mark all the variables in the variable list as public
			var isPublic = false;

            if (_prefixElement.Token is NonterminalToken)
            {
                var nts = (_prefixElement.Token as NonterminalToken);

                // Only a prefix built by the VariableStatementPrefix rule carries attributes, and
                // its first child holds them.
                if (nts.Rule.Id == (int)JavaScriptProductionRules.VariableStatementPrefix)
                {
                    _attributesElement = nts.Tokens[0].UserObject as JavaScriptElement;       // abstract_attributes element
                    // The whole attribute text must equal public exactly. Any other text is still
                    // written back out, but it leaves the variables non-public.
                    isPublic = _attributesElement.Expression == "public";
                }
            }

			if (isPublic)
            {			
			    // tell the variable declaration elements that they are public
			    var eList = new List<ScriptElement>();
 			    (tk.Tokens[1].UserObject as JavaScriptElement).FindElements(eList, e => e is VariableDeclarationElement, true);
			    
			    foreach(var element in eList)
			    {
				    (element as VariableDeclarationElement).IsPublic = true;
			    }
            }
		}

		public override void EvaluateLiteral(IContext context, ref StringBuilder input)
		{
			var token = base.Token as NonterminalToken;

            if (_attributesElement != null)
            {
                _attributesElement.EvaluateLiteral(context, ref input);
                input.Append(" ");
            }

            input.Append("var ");
			(token.Tokens[1].UserObject as JavaScriptElement).EvaluateLiteral(context, ref input);
			input.Append("; ");
		}

		public override void ToScript(ScriptBuilder scriptBuilder)
		{
            if (_attributesElement != null)
            {
                _attributesElement.ToScript(scriptBuilder);
                scriptBuilder.Append(" ");
            }

            scriptBuilder.Append("var ");
			GetSubElement(1).ToScript(scriptBuilder);
			// Unlike EvaluateLiteral, which appends to a StringBuilder, this ends the statement
			// with AppendLine.
			scriptBuilder.AppendLine("; ");
		}
	}
}
