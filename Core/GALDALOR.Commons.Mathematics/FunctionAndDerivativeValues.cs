/*
 * A mutable value type holding two public double fields, copied whenever it is assigned.
 */
namespace GALDALOR.Commons.Mathematics
{
	public struct FunctionAndDerivativeValues
	{
		public double F;
		public double Df;
	}
}
