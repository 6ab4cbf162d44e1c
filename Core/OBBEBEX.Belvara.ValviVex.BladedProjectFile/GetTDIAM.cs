/*
 * Writes one line per beam whose section type is exactly PipeSection, holding its outer diameter
 * in two columns with five decimals. Values closer to zero than 1E-10 print as zero. Run passes
 * the list to NotifyCompleteEvent, and any exception yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GALDALOR.Sesam.Commons.ElementModel;
using MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers;

namespace OBBEBEX.Belvara.ValviVex.BladedProjectFile
{
	public class GetTDIAM : Concurrent
	{
		private readonly SuperElement superElement;

		public event NotifyComplete? NotifyCompleteEvent;

		public GetTDIAM(SuperElement superElement)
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
				var lstOfDiameters = new List<string>();

				// A beam with a null Section throws inside the filter, and the catch then returns
				// an empty list for the whole run.
				foreach (var beam in superElement.Beams.Where(x => x.Section.GetType() == typeof(PipeSection)))
				{
					var section = (PipeSection)beam.Section;
					// An outer diameter of 1.2 gives "1.20000 1.20000", and 1E-12 gives "0.00000
					// 0.00000".
					if (section != null)
						lstOfDiameters.Add(string.Format(CultureInfo.InvariantCulture, "{0:0.00000} {1:0.00000}", Helper.GetDoubleInBladedFormat(section.OuterDiameter), Helper.GetDoubleInBladedFormat(section.OuterDiameter)));
				}

				return lstOfDiameters;
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception in:ParseXml (GetTDIAM) => " + CallStack.Remove(ex));
				return new List<string>();
			}
		}

		public delegate void NotifyComplete(List<string> piepDiameterList);
	}
}
