using com.calitha.goldparser;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
	/// <summary>
	///  Object literal in Java, C#... { .. }
	/// </summary>
	public class ObjectLiteralElement : JavaScriptElement
	{
		private NameValueListElement _nameValueListElement;

		/// <summary>
		/// Create object literal
		/// </summary>
		/// <param name="token">GOLD parser token</param>
		public ObjectLiteralElement(Token token)
			: base(token)
		{
			NonterminalToken nonterminal = token as NonterminalToken;
			_nameValueListElement = nonterminal.Tokens[1].UserObject as NameValueListElement;
		}

		/// <summary>
		/// Evaluate object literal
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="input"></param>
		/// <returns></returns>
		public override object Evaluate(IContext context, object input)
		{
			// Pairs are set in order from the last written pair to the first, so with a duplicate
			// name the earliest pair in the source is applied last.
			JsonObject jsonObject = new JsonObject();
			NameValueListElement element = _nameValueListElement;

			// A literal with no pairs leaves this field null and yields an empty JsonObject.
			while (element != null)
			{
				// The property name can be any expression; its ToString result becomes the key, so
				// a null result throws here.
				string property = element.PropertyNameElement.Evaluate(context, input).ToString();
				object value = element.ValueElement.Evaluate(context, input);

				jsonObject.SetProperty(property, value);

				element = element.Next();
			}
			return jsonObject;
		}
	}
}
