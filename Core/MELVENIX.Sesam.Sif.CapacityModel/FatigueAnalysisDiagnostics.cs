/*
 * Collects warnings and information messages in two separate lists, in the order they are
 * reported, and exposes them read-only through the interface properties.
 */
using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
	/// <summary>
	/// Mutable default implementation of <see cref="IFatigueAnalysisDiagnostics"/>.
	/// </summary>
	public class FatigueAnalysisDiagnostics : IFatigueAnalysisDiagnostics
	{
		private readonly List<string> _warnings = new List<string>();
		private readonly List<string> _informationMessages = new List<string>();

		/// <inheritdoc/>
		public IReadOnlyList<string> Warnings => _warnings;

		/// <inheritdoc/>
		public IReadOnlyList<string> InformationMessages => _informationMessages;

		/// <inheritdoc/>
		public void Warning(string message)
		{
			// A null message throws before anything is stored, so neither list ever holds null.
			ArgumentNullException.ThrowIfNull(message);
			_warnings.Add(message);
		}

		/// <inheritdoc/>
		public void Information(string message)
		{
			ArgumentNullException.ThrowIfNull(message);
			_informationMessages.Add(message);
		}
	}
}
