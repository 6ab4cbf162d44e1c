using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// A class holding basic result contents for any result
    /// </summary>
    public interface IBasicStressResult
    {
        /// <summary>
        /// Number of result points
        /// </summary>
        public int NumberOfResultPoints { get; }
        /// <summary>
        /// The list of the points used in the analysis
        /// </summary>
        public List<Point> ResultPoints { get; }
        /// <summary>
        /// List of the stress components. 
        /// </summary>
        public RdstressCompRef[] StressComponents { get; }
        /// <summary>
        /// Array of stresses. 
        /// </summary>
        public double[] Sigma { get; }
    }
}
