/*
 * Gathers the distinct materials of beams whose section type is exactly PipeSection and formats
 * each as one tab-separated line. Each line holds the quoted name, density, Young's modulus and
 * shear modulus. Run computes the list and passes it to NotifyCompleteEvent. Any exception gives
 * the subscribers an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GALDALOR.Sesam.Commons.ElementModel;
using MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers;

namespace OBBEBEX.Belvara.ValviVex.BladedProjectFile
{
	public class GetNOMATS : Concurrent
	{
		private readonly SuperElement superElement;

		public event NotifyComplete? NotifyCompleteEvent;

		public GetNOMATS(SuperElement superElement)
		{
			this.superElement = superElement;
		}

		protected override void Run()
		{
			var returnlist = ParseXml();
			NotifyCompleteEvent?.Invoke(returnlist);
		}

		/// <summary>
		/// Shear modulus G = E / (2(1 + ν)); E = 210000 and ν = 0.3 give 210000 / 2.6 ≈ 80769.23. A
		/// ν within 1E-06 of zero returns 0 rather than E / 2.
		/// </summary>
		private double GetShear(double young, double poissons)
		{
			return Math.Abs(poissons - 0.0) < 0.000001
					   ? 0
					   : young / ((poissons + 1.0) * 2.0);
		}

		private List<string> ParseXml()
		{
			try
			{
				var lstOfMaterials = new List<string>();
				// Get material used by the jacket (Pipe)
				foreach (var beam in superElement.Beams.Where(x => x.Section.GetType() == typeof(PipeSection)))
				{
					// Duplicates are detected on the formatted text, so materials that print
					// identically at five mantissa decimals collapse into one line, kept in
					// first-seen order.
					var tmp = string.Format(CultureInfo.InvariantCulture, "'{0}'\t{1:0.00000E+00}\t{2:0.00000E+00}\t{3:0.00000E+00}", beam.Material.Name, beam.Material.Density, beam.Material.YoungsModulus, GetShear(beam.Material.YoungsModulus, beam.Material.PoissonsRatio));
					if (!lstOfMaterials.Contains(tmp)) lstOfMaterials.Add(tmp);
				}

				return lstOfMaterials;
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Exception in:ParseXml (GetNOMATS) => " + CallStack.Remove(ex));
				return new List<string>();
			}
		}

		public delegate void NotifyComplete(List<string> elstnsList);
	}
}
