using com.calitha.goldparser;
using System;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
	/// <summary>
	///  Predicate element base class. A predicate is a relational of logical evaluation of two expressions
	/// </summary>
	public abstract class PredicateElement : JavaScriptElement
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="token"></param>
		public PredicateElement(Token token) : base(token)
		{
		}
	}
}
