/*
 * Declares a single method that computes and returns a MeanForce.
 */
using MELVENIX.Sesam.RecTool.Core;

namespace MELVENIX.Sesam.RecTool.Parsers
{
	public interface IMeanForce
	{
		MeanForce ComputeMeanForces();
	}
}
