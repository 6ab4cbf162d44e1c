/*
 * Builds one orientation line per pipe beam when the worker runs and raises NotifyCompleteEvent
 * with the result. Beams are picked by exact PipeSection type in Beams order, the same filter
 * GetTDIAM and GetWALLTHICK use, so the lines pair with theirs.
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
	/// Emits the first local Z direction of each pipe beam; a beam with an empty LocalZ throws and
	/// the whole list comes back empty.
	/// </summary>
	public class GetTZORNT : Concurrent
	{
		private readonly SuperElement superElement;

		public event NotifyComplete? NotifyCompleteEvent;

		public GetTZORNT(SuperElement superElement)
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
				var lstOfTzeroTnorm = new List<string>();

				foreach (var beam in superElement.Beams.Where(x => x.Section.GetType() == typeof(PipeSection)))
				{
					// Only the first LocalZ vector is used; e.g. (0, 1E-12, 1) is written as "0 0
					// 1".
					lstOfTzeroTnorm.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", Helper.GetDoubleInBladedFormat(beam.LocalZ.First().X), Helper.GetDoubleInBladedFormat(beam.LocalZ.First().Y), Helper.GetDoubleInBladedFormat(beam.LocalZ.First().Z)));
				}

				return lstOfTzeroTnorm;
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception in:ParseXml (GetTZORNT) => " + CallStack.Remove(ex));
				// Subscribers get this empty list too, so they cannot tell a failure from a model
				// with no pipe beams.
				return new List<string>();
			}
		}

		public delegate void NotifyComplete(List<string> elstnsList);
	}
}
