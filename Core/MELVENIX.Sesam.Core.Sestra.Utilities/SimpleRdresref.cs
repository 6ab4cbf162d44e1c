using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Core.Sestra.Utilities
{

	/// <summary>
	/// Class for making simple RDRESREF
	/// 
	/// NOTE: The value at index 0 must be 10 (displacement results)
	/// </summary>
	public static class SimpleRdresref
	{
		/// <summary>
		/// Create a simple RDRESREF
		/// </summary>
		/// <param name="t">Time for simulation</param>
		/// <param name="ires">RESIREF to use</param>
		/// <returns></returns>
		public static Rdresref Create(double t, int ires)
		{
			// The first value has to be 10, which marks displacement results. ires is placed both
			// at RESIREF and at RESLINC, and t is the last value, TIMEINDEX.
			return new Rdresref(new double[] {
				10, // Has to be 10
				ires, //RESIREF
				1, //RESSYST
				1, //RESLTYP
				0, //RESACAS
				0, //RESACSQ
				1, //NRESCOMP 
				2, //NHARMON
				ires, //RESLINC
				t} //TIMEINDEX
			);
		}
	}
}
