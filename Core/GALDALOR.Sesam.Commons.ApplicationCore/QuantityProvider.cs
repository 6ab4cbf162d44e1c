/*
 * Performs scripting quantity arithmetic through dynamic dispatch, so the runtime operand types'
 * own operator overloads determine each result.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore
{
	public class QuantityProvider : OBBEBEX.Sigma.Scripting.Core.IScriptableQuantityProvider
	{
		public object Divide(object q1, object q2) => ((dynamic)q1) / ((dynamic)q2);
		public object FindUnit(string unit) => QuantityTypes.UnitProvider.Default.GetUnit(unit);
		public object Multiply(object q1, object q2) => ((dynamic)q1) * ((dynamic)q2);
		public object Pow(object q, int n)
		{
			var result = q;
			// For n = 3 the loop runs twice, producing q*q and then q*q*q.
			for (int i = 1; i < n; ++i)
			{
				result = ((dynamic)result) * ((dynamic)q);
			}

			return result;
		}

		public object Scale(object q, double f) => f * ((dynamic)q);
	}
}
