using System.Collections.Generic;

using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// A layer of result points.
    /// </summary>
    /// <seealso cref="IResultPointLayer" />
    public class ResultPointLayer : IResultPointLayer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResultPointLayer" /> class.
        /// </summary>
        /// <param name="resultPoints">The result points.</param>
        public ResultPointLayer(List<Point> resultPoints)
        {
            // The list is held by reference, not copied, so later changes by the caller show up in
            // ResultPoints and NumberOfResultPoint.
            this.ResultPoints = resultPoints;
        }

        /// <summary>
        /// Gets the number of result points contained in the layer.
        /// </summary>
        public int NumberOfResultPoint => ResultPoints.Count;

        /// <summary>
        /// Gets the result points contained in the layer.
        /// </summary>
        public List<Point> ResultPoints
        {
            get;
        }
    }
}
