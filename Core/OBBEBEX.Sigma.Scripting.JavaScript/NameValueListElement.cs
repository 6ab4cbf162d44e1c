using com.calitha.goldparser;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
	/// <summary>
	/// Name / value list element
	/// </summary>
	public class NameValueListElement : JavaScriptElement
	{
		private NameValueListElement _nextElement;
		private JavaScriptElement _propertyNameElement;
		private JavaScriptElement _valueElement;

		/// <summary>
		/// Create name / value list element
		/// </summary>
		/// <param name="token">NameVale token</param>
		public NameValueListElement(Token token) : base(token)
		{
			NonterminalToken nlist = token as NonterminalToken;

			// Rule 26 is the first pair of a list and rule 27 appends one pair; any other rule id
			// leaves all three fields null.
			switch (nlist.Rule.Id)
			{
				// Element
				case 26: // <Name-Value Pair> ::= <Name-Value Pair Name> 'Delimitor, is assigned with' <Expression>
					// A null next element marks the end of the chain for callers that loop on
					// Next().
					_nextElement = null;
					_propertyNameElement = nlist.Tokens[0].UserObject as JavaScriptElement;
					_valueElement = nlist.Tokens[2].UserObject as JavaScriptElement;
					break;

				// List
				case 27: // <Name-Value Pair> ::= <Name-Value Pair> 'Delimitor, sequence' <Name-Value Pair Name> 'Delimitor, is assigned with' <Expression>
					// The list is built left-recursively, so Next() walks from the last written
					// pair back to the first one.
					_nextElement = nlist.Tokens[0].UserObject as NameValueListElement;
					_propertyNameElement = nlist.Tokens[2].UserObject as JavaScriptElement;
					_valueElement = nlist.Tokens[4].UserObject as JavaScriptElement;
					break;
			}
		}

		#region Public

		/// <summary>
		/// Get next element
		/// </summary>
		/// <returns>Next element</returns>
		public NameValueListElement Next()
		{
			return _nextElement;
		}

		/// <summary>
		/// Get property element
		/// </summary>
		public JavaScriptElement PropertyNameElement
		{
			get { return _propertyNameElement; }
		}

		/// <summary>
		/// Get value element
		/// </summary>
		public JavaScriptElement ValueElement
		{
			get { return _valueElement; }
		}

		#endregion
	}
}
