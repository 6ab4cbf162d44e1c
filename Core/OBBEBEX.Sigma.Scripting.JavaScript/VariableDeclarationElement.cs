/*
 * Represents one declared variable. The constructor takes the name from the first child's text and
 * the type from the first PrimaryExpression found there, or "object" when it is untyped; it
 * accepts only the two declaration rules. Evaluate assigns either null or the value of the second
 * child. It then declares the name and type on any context that implements
 * IDeclaredVariableContext.
 */
using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;
using System;
using System.Collections.Generic;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
	public class VariableDeclarationElement : JavaScriptElement
	{
		private string _varName;
		private JavaScriptElement _varElement;
		private PrimaryExpression _primaryVariableExpression = null;
		private IScope _scope;
		private string _varTypeName;

		public VariableDeclarationElement(Token token, IScope scope)
			: base(token)
		{
            IsPublic = false;
			_scope = scope;

			var nonterminal = token as NonterminalToken;
			_varElement = nonterminal.Tokens[0].UserObject as JavaScriptElement;
			_varName = _varElement.Expression;

			switch ((JavaScriptProductionRules)nonterminal.Rule.Id)
			{
				case JavaScriptProductionRules.JavascriptVariableDeclaration1:
				case JavaScriptProductionRules.JavascriptVariableDeclaration2:
				{
					var elements = new List<ScriptElement>();
					_varElement.FindElements(elements, e => e is PrimaryExpression, false);

					_primaryVariableExpression = elements[0] as PrimaryExpression;

					if (_primaryVariableExpression.IsTyped)
					{
						_varTypeName = _primaryVariableExpression.TypeName;
					}
					else
					{
						_varTypeName = "object";
					}

					// This is set at parse time on the variable's primary expression, before any
					// Evaluate call assigns through it.
					_primaryVariableExpression.AllowImplicitVariableAssignement = true;
				}
				break;

				default:
				throw new NotImplementedException("VariableDeclarationElement: Unrecognized token");
			}
		}

        /// <summary>
        /// Stays false unless a public variable statement sets it.
        /// </summary>
        public bool IsPublic { get; set; }

        public string VariableName
        {
			get 
			{
				return _varName;
			}
        }

		public string VariableType
		{
			get
			{
				return _varTypeName;
			}
		}

		public override object Evaluate(IContext context, object input)
		{
			var value = default(object);
			var token = Token as NonterminalToken;

			switch ((JavaScriptProductionRules)token.Rule.Id)
			{
				case JavaScriptProductionRules.JavascriptVariableDeclaration1:
				{
					// A declaration without an initializer assigns null, and Evaluate then returns
					// null.
					_varElement.Assign(context, null);
				}
				break;

				case JavaScriptProductionRules.JavascriptVariableDeclaration2:
				{
					value = (token.Tokens[1].UserObject as JavaScriptElement).Evaluate(context, input);
					_varElement.Assign(context, value);
				}
				break;

				default:
				throw new NotImplementedException("VariableDeclarationElement: Unrecognized token");
			}

			// Declaration comes after assignment, so the value is already bound when the type is
			// recorded.
			if (context is IDeclaredVariableContext)
			{
				(context as IDeclaredVariableContext).DeclareVariable(_varName, _varTypeName);
			}

			return value;
		}

		public override void CollectVariables(IList<string> variableList)
		{
			// The name is added even if it is already in the list.
			variableList.Add(_varName);
		}
	}
}
