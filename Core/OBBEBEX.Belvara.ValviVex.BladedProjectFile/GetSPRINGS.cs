/*
 * Classifies every boundary-condition node of the super element and returns one string per node,
 * in the same order. A node that has no ground spring and at least one nonzero condition code
 * counts as fixed and yields "0". Every other node, sprung or free, yields its node number. Each
 * decision is echoed to the console. Run passes the list to NotifyCompleteEvent. An exception
 * gives the subscribers an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALDALOR.Sesam.Commons.ElementModel;
using MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers;

namespace OBBEBEX.Belvara.ValviVex.BladedProjectFile
{
	public class GetSPRINGS : Concurrent
	{
		private readonly SuperElement superElement;

		public event NotifyComplete? NotifyCompleteEvent;

		public GetSPRINGS(SuperElement superElement)
		{
			this.superElement = superElement;
		}

		protected override void Run()
		{
			var returnlist = ParseXml();
			NotifyCompleteEvent?.Invoke(returnlist);
		}

		private List<string> ParseXml()
		{
			try
			{
				Console.WriteLine($"#groundsprings: {superElement.GroundSprings.LongCount()} #boundaryConditionNodes: {superElement.BoundaryConditonNodes.LongCount()}");
				// Holds node numbers, which are spring node indices plus one, so they compare
				// directly with NodeNumber.
				var groundSpringNodes = Helper.ListOfNodesWithSprings(superElement);
				var floatingNodes = new List<string>();

				foreach (var bcNode in superElement.BoundaryConditonNodes)
				{
					Console.Write($"FoundationNode: {bcNode.NodeNumber} DOF:{bcNode.DegreesOfFreedom} [");
					foreach (var item in bcNode.NodeBoundaryConditonCodes)
					{
						Console.Write($" {item}");
					}

					Console.Write(" ] ");

					// Node 12 with codes [1 1 1 0 0 0] and no spring gives "0"; with a spring, or
					// with all codes zero, it gives "12".
					if (!groundSpringNodes.Contains(bcNode.NodeNumber) && Helper.IsFixed(bcNode))
					{
						// The interpolation holds the literal 0, so the text added is "0".
						floatingNodes.Add($"{0}");
						Console.WriteLine($" #{bcNode.NodeNumber} is Fixed");
					}
					else
					{
						floatingNodes.Add($"{bcNode.NodeNumber}");
						Console.WriteLine(groundSpringNodes.Contains(bcNode.NodeNumber) ? $" #{bcNode.NodeNumber} is Spring" : $" #{bcNode.NodeNumber} is Free");
					}
				}

				return floatingNodes;
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception in:ParseXml (GetSPRINGS) => " + CallStack.Remove(ex));
				return new List<string>();
			}
		}

		public delegate void NotifyComplete(List<string> elstnsList);
	}
}
