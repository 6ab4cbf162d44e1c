using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;
using System;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
	/// <summary>
	///  Quantity / unit element
	/// </summary>
	public class QuantityElement : JavaScriptElement
	{
		private object _quantity;
		private IScope _scope;

		/// <summary>
		/// Return scriptable quantity
		/// </summary>
		public object Value { get { return _quantity; } }

		/// <summary>
		/// Scale amount
		/// </summary>
		public double Amount { get; set; }

		/// <summary>
		/// Unit string
		/// </summary>
		public string Unit { get; private set; }

		/// <summary>
		///  Create unit element
		/// </summary>
		/// <param name="token">Parser token</param>
		/// <param name="scope">Scope</param>
		public QuantityElement(Token token, IScope scope) : base(token)
		{
			_scope = scope;

			// The quantity is computed once at parse time, so a scope without a provider fails
			// during parsing, not during evaluation.
			var prov = scope.QuantityProvider;
			if (prov == null)
			{
				string msg = string.Format("No quantity provider assigned. Unable to evaluate quantity {0}. Line {1}, column {2}", this.Expression, LineNo, ColumnNo);
				LogUtility.Error(msg);
				throw new ScriptException(msg, LineNo, ColumnNo);
			}


			NonterminalToken nonterminal = token as NonterminalToken;

			switch (nonterminal.Rule.Id)
			{
				#region Unit only

				case 63: // <Quantity> ::= <Number> <UnitValue>
					// The invariant culture means the number must use '.' as its decimal separator
					// whatever the user locale is. For example, "2.5" parses to 2.5.
					double amount = Double.Parse((nonterminal.Tokens[0].UserObject as JavaScriptElement).ComputeLiteralValue(null), System.Globalization.CultureInfo.InvariantCulture);
					UnitConstantElement unit = nonterminal.Tokens[1].UserObject as UnitConstantElement;
					_quantity = prov.Scale(unit.Value, amount);
					this.Unit = unit.Expression;
					this.Amount = amount;
					break;
				#endregion

				#region Quantity * Quantity
				case 64: // <Quantity> ::= <Quantity>  MultiplicativeOperator <UnitValue>
					QuantityElement q1 = nonterminal.Tokens[0].UserObject as QuantityElement;
					UnitConstantElement u1 = nonterminal.Tokens[1].UserObject as UnitConstantElement;
					this.Unit = q1.Unit + "*" + u1.Expression;
					// A compound quantity keeps the left amount and changes only the unit text.
					// For example, "3 m*s" gives Amount 3 and Unit "m*s".
					this.Amount = q1.Amount;

					// Prefer the available unit in users system over the multiplied unit because this might have a shorthand symbol
					var unit1 = prov.FindUnit(this.Unit);
					if (unit1 != null)
						_quantity = prov.Scale(unit1, this.Amount);
					else
						_quantity = prov.Multiply(q1.Value, u1.Value);
					
					break;

				case 65: // <Quantity> ::= <Quantity>  MultiplicativeOperator <Number> <UnitValue>
					QuantityElement q4 = nonterminal.Tokens[0].UserObject as QuantityElement;
					UnitConstantElement u4 = nonterminal.Tokens[2].UserObject as UnitConstantElement;
					this.Unit = q4.Unit + "*" + u4.Expression;
					this.Amount = q4.Amount;

					// Prefer the available unit in users system over the multiplied unit because this might have a shorthand symbol
					var unit4 = prov.FindUnit(this.Unit);
					if (unit4 != null)
						_quantity = prov.Scale(unit4, this.Amount);
					else
					{
						// If the multiplication throws, the exception is swallowed and _quantity stays
						// null, so Evaluate returns null for this quantity.
						try
						{
							_quantity = prov.Multiply(q4.Value, u4.Value);
						}
						catch
						{
						}
					}
					break;

				#endregion
		
				#region Quantity / Quantity

				case 66: // <Quantity> ::= <Quantity> <UnitValue> DivisionOperator <UnitValue>
					QuantityElement q2 = nonterminal.Tokens[0].UserObject as QuantityElement;
					UnitConstantElement u3 = nonterminal.Tokens[2].UserObject as UnitConstantElement;
					this.Unit = q2.Unit + "/" + u3.Expression;
					this.Amount = q2.Amount;

					// Prefer the available unit in users system provided unit to actual division
					var unit3 = prov.FindUnit(this.Unit);
					if (unit3 != null)
						_quantity = prov.Scale(unit3, this.Amount);
					else
						_quantity = prov.Divide(q2.Value, u3.Value);
					break;

				#endregion
			}
		}

		/// <summary>
		/// Evaluate expression
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="input">Input object</param>
		/// <returns></returns>
		public override object Evaluate(IContext context, object input)
		{
			return _quantity;
		}

	}
}
