using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.CodeCheck.Plates.UnstiffenedPlate
{
    /// <summary>
    /// Loads for the unstiffened plate yield verification.
    /// </summary>
    public struct LoadUnstiffenedPlateYield
    {
        /// <summary>
        /// Load parameters for unstiffened yield verification
        /// </summary>
        /// <param name="points">Point coordinates of the plate</param>
        /// <param name="stresses">Stresses at internal nodes</param>
        public LoadUnstiffenedPlateYield(List<Point> points, List<PointPlateStress> stresses)
        {
            // The lists are stored by reference, so changes the caller makes afterwards show up
            // here.
            Points = points;
            Stresses = stresses;
        }

        /// <summary>
        /// Point coordinates of the plate.
        /// </summary>
        public List<Point> Points { get; set; }
        /// <summary>
        /// Loads at internal nodes
        /// </summary>
        public List<PointPlateStress> Stresses { get; set; }
    }
}
