/*
 * Maps a Culture value to a CultureInfo: Local gives the current culture, and every other value
 * gives the invariant culture.
 */
using System.Globalization;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	public static class CultureExtensions
	{
		public static CultureInfo ToCultureInfo(this Culture c)
		{
			return c switch
			{
				Culture.Local => CultureInfo.CurrentCulture,
				_ => CultureInfo.InvariantCulture,
			};
		}

	}
}
