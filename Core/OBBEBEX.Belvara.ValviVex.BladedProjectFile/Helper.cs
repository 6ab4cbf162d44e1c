using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GALDALOR.Belvara.Commons.ElementModel;
using GALDALOR.Sesam.Commons.ElementModel;

namespace OBBEBEX.Belvara.ValviVex.BladedProjectFile
{
	/// <summary>
	/// Shared formatting and node lookups; nodes are identified by number, which is the model index
	/// plus one.
	/// </summary>
	public static class Helper
	{
		/// <summary>
		/// Returns a double that is suitable to use in Bladed - values closer to zero than 1E-10 become 0
		/// </summary>
		/// <returns>Double suitable for Bladed</returns>
		public static double GetDoubleInBladedFormat(double d)
		{
			return Math.Abs(d) < 0.0000000001 ? 0 : d;
		}

		/// <summary>
		/// Returns a double in scientific notation with eight decimals, i.e [2.34567890E+01],
		/// left padded with spaces to at least 15 characters
		/// </summary>
		/// <returns>String representing a double</returns>
		public static string DoubleInSinFormatString(double d)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", d).PadLeft(15);
		}

		/// <summary>
		/// Returns each sprung node number once, in first-seen order; the Contains check makes this
		/// quadratic in spring node count.
		/// </summary>
		public static List<int> ListOfNodesWithSprings(SuperElement superElement)
		{
			var returnlist = new List<int>();
			foreach (var spring in superElement.GroundSprings)
				foreach (var item in spring.NodeIndices)
					if (!returnlist.Contains(item + 1)) // Note node index vs node number, i.e Node number is index+1
						returnlist.Add(item + 1);

			return returnlist;
		}

		public static bool IsFixed(NodeBoundaryCondition boundaryConditionNode)
		{
			// A node counts as fixed when any of its codes is non-zero; a node with no codes is
			// free.
			return boundaryConditionNode.NodeBoundaryConditonCodes.Any(x => x != 0);
		}

		public static GroundSpring? GetSpringOfThisNode(NodeBoundaryCondition boundaryConditionNode, SuperElement superElement)
		{
			foreach (var spring in superElement.GroundSprings)
				if (spring.NodeIndices.Contains(boundaryConditionNode.NodeNumber - 1)) return spring;

			return null;
		}
	}
}
