/*
 * A constraint linked to a constrained system, updated from a configuration array, and exposing
 * one function value.
 */
using GALDALOR.Commons.Mathematics.Constraints;

namespace GALDALOR.Commons.Mathematics.Constraints
{
	public interface IConstraint
	{
		IConstrainedSystem ConstrainedSystem { get; set; }

		void Update(double[] configuration);

		double FunctionValue { get; }
	}
}
