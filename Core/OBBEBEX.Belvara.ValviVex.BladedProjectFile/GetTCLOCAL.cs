/*
 * Turns every model node into a coordinate line when the worker runs, then passes the list to
 * NotifyCompleteEvent subscribers. Any exception while reading nodes is logged and replaced by an
 * empty list, so a partly built list is never delivered.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GALDALOR.Sesam.Commons.ElementModel;
using MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers;

namespace OBBEBEX.Belvara.ValviVex.BladedProjectFile
{
	/// <summary>
	/// Emits one "X Y Z" line per node in model order, with values within 1E-10 of zero written as
	/// 0.
	/// </summary>
	public class GetTCLOCAL : Concurrent
	{
		private readonly SuperElement superElement;

		public event NotifyComplete? NotifyCompleteEvent;

		public GetTCLOCAL(SuperElement superElement)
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
				var lstOftclocal = new List<string>();

				foreach (var node in superElement.Nodes)
				{
					// Each coordinate goes through GetDoubleInBladedFormat and invariant culture;
					// e.g. X 1E-12, Y 5, Z -30 give "0 5 -30".
					lstOftclocal.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", Helper.GetDoubleInBladedFormat(node.Position.X), Helper.GetDoubleInBladedFormat(node.Position.Y), Helper.GetDoubleInBladedFormat(node.Position.Z)));
				}

				return lstOftclocal;
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception in:ParseXml (GetTCLOCAL) => " + CallStack.Remove(ex));
				return new List<string>();
			}
		}

		public delegate void NotifyComplete(List<string> elstnsList);
	}
}
