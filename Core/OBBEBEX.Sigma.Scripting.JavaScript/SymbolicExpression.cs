using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;


namespace OBBEBEX.Sigma.Scripting.JavaScript
{
	/// <summary>
	///  Symbolic expression element, i.e. an expression used to assign or declare a symbol
	/// 
	///   ::= <Expression> '=' Identifier
	///   
	///  v = i1 -- Evaluates i1 and writes result to v -- IS NOT SUCH AN EXPRESSION
	///  v : i2 -- Declares symbol v so that it gets the value of expression i2 -- IS THE TYPICAL UNIFORM EXPRESSION
	/// </summary>
	public class SymbolicExpression : JavaScriptElement
	{
		private JavaScriptElement _expression;

		/// <summary>
		/// Create new symbolic expression
		/// </summary>
		/// <param name="token">Parser token</param>
		public SymbolicExpression(Token token) : base(token)
		{
			NonterminalToken nonterminal = this.Token as NonterminalToken;
			// Token 2 is the right-hand side of the symbol rule; tokens 0 and 1 are the name and
			// the operator.
			_expression = nonterminal.Tokens[2].UserObject as JavaScriptElement;
		}

		/// <summary>
		/// Return the symbol's expression element without evaluating it
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="input">Input object</param>
		/// <returns>The unevaluated expression element</returns>
		public override object Evaluate(IContext context, object input)
		{
			// The element is returned unevaluated so that the caller decides when, and in which
			// context, the symbol's value is computed.
			return _expression;
		}
	}
}
