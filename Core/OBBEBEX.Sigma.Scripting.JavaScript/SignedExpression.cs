/*
 * Wraps a literal expression and optionally negates it. Rule 52, a leading minus, stores the
 * literal from sub-element 1 and sets the negate flag; any other rule stores sub-element 0 and
 * passes its value through unchanged.
 */
using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;
using System;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
	/// <summary>
	/// A signed expression
	/// </summary>
	public class SignedExpression : JavaScriptElement
	{
		private bool _negateValue;
		private JavaScriptElement _valueExpression;

		/// <summary>
		/// Create signed expression
		/// </summary>
		/// <param name="token">Token</param>
		public SignedExpression(Token token) : base (token)
		{
			NonterminalToken nonterminal = token as NonterminalToken;
			int ruleCode = nonterminal.Rule.Id;
			// Token 0 is the minus sign, so the operand sits at index 1.
			if (ruleCode == 52) // <Signed Expression> ::= '-' <LiteralExpression>
			{
				_negateValue = true;
				_valueExpression = GetSubElement(1) as JavaScriptElement;
			}
			else
			{
				_negateValue = false;
				_valueExpression = GetSubElement(0) as JavaScriptElement;
			}
		}

		/// <summary>
		/// Evaluate signed expression
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="input">Input object</param>
		/// <returns>Evaluated expression</returns>
		public override object Evaluate(IContext context, object input)
		{
			if (_negateValue == true)
			{
				object v = _valueExpression.Evaluate(context, input);
				// A non-numeric value is not converted; it raises an error naming its type.
				if (_IsNumeric(v) == true)
				{
					return NegateNumericValue(v);
				}
				else
				{
					string msg = string.Format("Unable to negate non-numeric type {0} returned from expression {1}", v.GetType().Name, _valueExpression.Expression);
					LogUtility.Error(msg);
					throw new InvalidOperationException(msg);
				}
			}

			// Without a sign the value is returned as evaluated, whatever its type.
			return _valueExpression.Evaluate(context, input);
		}
	}
}
