/*
 * Resolves a unit constant once, when the element is built from the parse tree, using the scope's
 * quantity provider. Evaluate just returns that unit and ignores both context and input.
 */
using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;
using System;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
	public class UnitConstantElement : JavaScriptElement
	{
		private object _unit;
		private IScope _scope;

        public object Value
        {
            get { return _unit; }
        }

		public UnitConstantElement(Token token, IScope scope)
			: base(token)
		{
			_scope = scope;

			var nonterminal = token as NonterminalToken;
			var unitName = (nonterminal.Tokens[0].UserObject as JavaScriptElement).ComputeLiteralValue(null);

			var quantityProvider = scope.QuantityProvider;
			if (quantityProvider == null)
			{
				var msg = string.Format("No quantity provider assigned. Unable to evaluate unit constant {0}. Line {1}, column {2}", Expression, LineNo, ColumnNo);
				LogUtility.Error(msg);
				throw new ScriptException(msg, LineNo, ColumnNo);
			}

			// The plain rules look up the unit by name. The exponent rules also read an int
			// literal from the third child and raise the unit to that power, so unit u with
			// literal 3 gives Pow(u, 3).
			switch (nonterminal.Rule.Id)
			{
				case (int)JavaScriptProductionRules.UnitConstantExpression:
				case (int)JavaScriptProductionRules.UnitConstantExponentExpression:
					{
						_unit = quantityProvider.FindUnit(unitName);
					}

					break;

				case (int)JavaScriptProductionRules.UnitConstant2:
				case (int)JavaScriptProductionRules.UnitConstantExponent2Expression:
					{
						var pow = (int)(nonterminal.Tokens[2].UserObject as LiteralElement).Literal;
						var unit = quantityProvider.FindUnit(unitName);
						if (unit != null)
						{
							_unit = quantityProvider.Pow(unit, pow);
						}
					}

					break;
			}

			// _unit is still null here when the name is unknown, when Pow yields null, or when the
			// rule matched no case.
			if (_unit == null)
			{
				var msg = string.Format("Unit {0} not found", unitName);
				LogUtility.Error(msg);
				throw new InvalidOperationException(msg);
			}
		}

		public override object Evaluate(IContext context, object input)
		{
			return _unit;
		}
	}
}
