using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.AnalysisModel;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Factory class for SesamCoreWarpControl
    /// </summary>
    public static class SesamCoreWarpControlFactory
    {
        /// <summary>
        /// Create SesamCoreWarpControl
        /// </summary>
        /// <param name="localNodeCoordinates">local nodal coordinates in element reference</param>
        /// <returns></returns>
        public static ISesamCoreWarpControl Create(List<Point> localNodeCoordinates)
        {
            return new SesamCoreWarpControl(localNodeCoordinates);
        }
    }
}
