/*
 * Lists the 1-based position of each non-null entry in the super element's node masses. Run passes
 * the list to NotifyCompleteEvent, and a missing mass list or an exception yields an empty one.
 * GetMTPM skips the same null entries, so for one super element the n-th string here matches the
 * n-th mean there.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GALDALOR.Sesam.Commons.ElementModel;
using MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers;

namespace OBBEBEX.Belvara.ValviVex.BladedProjectFile
{
	public class GetSTPM : Concurrent
	{
		private readonly SuperElement superElement;

		public event NotifyComplete? NotifyCompleteEvent;

		public GetSTPM(SuperElement superElement)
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
				var lstOfSTPM = new List<string>();

				if (superElement.NodeMasses is not null)
				{
					Console.WriteLine("Node Masses: {0}", superElement.NodeMasses.ToList().Count);
					for (int i = 0; i < superElement.NodeMasses.Count; i++)
					{
						if (superElement.NodeMasses[i] is not null)
						{
							// Node numbers are index plus one, so entries at indices 0 and 2 with
							// a null at 1 give "1" and "3".
							lstOfSTPM.Add(string.Format(CultureInfo.InvariantCulture, "{0}", i + 1));
						}
					}
				}
				else
					Console.WriteLine("superElement.NodeMasses == null");

				return lstOfSTPM;
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Exception in:ParseXml (GetSTPM) => " + CallStack.Remove(ex));
				return new List<string>();
			}
		}

		public delegate void NotifyComplete(List<string> elstnsList);
	}
}
