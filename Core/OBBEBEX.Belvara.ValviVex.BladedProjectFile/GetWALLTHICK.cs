/*
 * Computes pipe wall thickness per beam when the worker runs and passes the lines to
 * NotifyCompleteEvent subscribers. Beams are selected by exact PipeSection type in Beams order, so
 * each line pairs with the GetTDIAM line for the same beam; any exception yields an empty list
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GALDALOR.Sesam.Commons.ElementModel;
using MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers;

namespace OBBEBEX.Belvara.ValviVex.BladedProjectFile
{
	/// <summary>
	/// Emits one line per pipe beam with the wall thickness twice, one value for each end.
	/// </summary>
	public class GetWALLTHICK : Concurrent
	{
		private readonly SuperElement superElement;

		public event NotifyComplete? NotifyCompleteEvent;

		public GetWALLTHICK(SuperElement superElement)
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
				var lstOfThicknesses = new List<string>();

				foreach (var beam in superElement.Beams.Where(x => x.Section.GetType() == typeof(PipeSection)))
				{
					var section = (PipeSection)beam.Section;
					// Thickness is half the absolute diameter difference, so swapped diameters
					// still give a positive value; e.g. outer 0.5 and inner 0.4 give "0.05000
					// 0.05000".
					if (section != null)
						lstOfThicknesses.Add(string.Format(CultureInfo.InvariantCulture, "{0:0.00000} {1:0.00000}", Helper.GetDoubleInBladedFormat(Math.Abs(section.OuterDiameter - section.InnerDiameter) / 2), Helper.GetDoubleInBladedFormat(Math.Abs(section.OuterDiameter - section.InnerDiameter) / 2)));
				}

				return lstOfThicknesses;
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception in:ParseXml (GetWALLTHICK) => " + CallStack.Remove(ex));
				return new List<string>();
			}
		}

		public delegate void NotifyComplete(List<string> wallthickList);
	}
}
