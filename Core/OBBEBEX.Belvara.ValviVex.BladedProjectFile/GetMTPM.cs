/*
 * Turns the super element's node masses into text, one string per non-null entry holding the mean
 * of its first three components. Run, called through the Concurrent base, builds the list and
 * passes it to the NotifyCompleteEvent subscribers. A missing mass list or any exception gives
 * them an empty list instead of a throw.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GALDALOR.Sesam.Commons.ElementModel;
using MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers;

namespace OBBEBEX.Belvara.ValviVex.BladedProjectFile
{
	public class GetMTPM : Concurrent
	{
		private readonly SuperElement superElement;

		public event NotifyComplete? NotifyCompleteEvent;

		public GetMTPM(SuperElement superElement)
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
				var lstOfMTPM = new List<string>();

				if (superElement.NodeMasses is not null)
				{
					Console.WriteLine("Node Masses: {0}", superElement.NodeMasses.ToList().Count);
					for (int i = 0; i < superElement.NodeMasses.Count; i++)
					{
						var item = superElement.NodeMasses[i];
						if (item is not null)
						{
							// The mean of the first three components, so [3, 6, 9] becomes "6";
							// the invariant culture keeps a dot as the decimal separator.
							lstOfMTPM.Add(string.Format(CultureInfo.InvariantCulture, "{0}", (item[0] + item[1] + item[2]) / 3));
						}
					}
				}
				else
					Console.WriteLine("superElement.NodeMasses == null");

				return lstOfMTPM;
			}
			catch (Exception ex)
			{
				// Returning an empty list lets Run still raise the event after a failure.
				System.Console.WriteLine("Exception in:ParseXml (GetMTPM) => " + CallStack.Remove(ex));
				return new List<string>();
			}
		}

		public delegate void NotifyComplete(List<string> elstnsList);
	}
}
