using System.Collections.Generic;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Data type used from Rule checks
    /// </summary>
    public interface IFiniteElementResultPoint
    {
        /// <summary>
        /// List of result point numbers
        /// </summary>
        List<int> ResultPointNumber { get; }

        /// <summary>
        /// List of list of unique result point index 
        /// </summary>
        List<int> ResultPointIndex { get; }
    
		/// <summary>
		/// Method
		/// </summary>
		[System.Obsolete("Not needed for SesamCore")]
        Method Method { get; }
		
    }
}
