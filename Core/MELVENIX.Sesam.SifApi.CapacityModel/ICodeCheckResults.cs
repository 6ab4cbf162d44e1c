using MELVENIX.Sesam.SifApi.DataTypes;
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
	/// <summary>
	/// Interface to code check results from a sea load result set.
	/// </summary>
	/// <remarks>
	/// Both time series results and harmonic (complex) results (RAO)
	/// from a sea load result set are supported.
	/// A fatigue result set must have been run to support code check results.
	/// </remarks>
	public interface ICodeCheckResults
	{
		/// <summary>
		/// Returns all member code check results from a sea load result set
		/// (load case results for one time step or frequency in a seastate).
		/// </summary>
		/// <returns>The runs.</returns>
		List<Rvmccrun> GetMemberCodeCheckRuns();
	}
}
