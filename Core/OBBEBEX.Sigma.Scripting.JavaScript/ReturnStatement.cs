using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;
using System;
using System.Text;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
	/// <summary>
	/// Return statement
	/// </summary>
	public class ReturnStatement : JavaScriptElement
	{
		/// <summary>
		/// Return expression assigned to return statement
		/// </summary>
		public JavaScriptElement ReturnExpression { get; private set; }

		/// <summary>
		/// Create return statement
		/// </summary>
		/// <param name="token">Token</param>
		public ReturnStatement(Token token) : base (token)
		{
			NonterminalToken nonterminal = this.Token as NonterminalToken; 
			switch (nonterminal.Rule.Id)
			{
				// Any other rule leaves ReturnExpression null. The exception then turns that null
				// into UndefinedType.Instance, and EvaluateLiteral writes nothing.
				case 199: // <Return Statement> ::= returnkeyword LiteralString
					ReturnExpression = nonterminal.Tokens[1].UserObject as JavaScriptElement;
					break;
			}
		}

		/// <summary>
		/// Output literal representation of return statement
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="input">Stirng input</param>
		public override void EvaluateLiteral(IContext context, ref StringBuilder input)
		{
			if (ReturnExpression != null)
			{
				input.Append("return ");
				ReturnExpression.EvaluateLiteral(context, ref input);
			}
		}

		/// <summary>
		/// Evaluate return statement
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="input">Input object</param>
		/// <returns>Evaluated expression</returns>
		public override object Evaluate(IContext context, object input)
		{
			// A return is carried as an exception so that it unwinds through nested statement
			// lists; StatementList only catches it when its callback asks to continue.
			throw new ReturnControlException(ReturnExpression?.Evaluate(context, input));
		}
	}

	/// <summary>
	/// Exception class for returning from a script function explicitly using the return statement
	/// </summary>
	public class ReturnControlException : Exception
	{
		/// <summary>
		/// Get the return value associated with the return statement
		/// </summary>
		public object ReturnValue { get; private set; }

		/// <summary>
		/// Create return control with the given return value
		/// </summary>
		/// <param name="returnValue"></param>
		public ReturnControlException(object returnValue = null)
		{
			// A null value becomes undefined, so callers can tell "return" apart from a missing
			// result only through UndefinedType.
			this.ReturnValue = returnValue ?? UndefinedType.Instance;
		}
	}
}
