using System.Collections.Generic;

using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Factory to creation <see cref="IResultPointLayer"/> instances.
    /// </summary>
    public static class ResultPointLayerFactory
    {
        /// <summary>
        /// Creates a new result point layer.
        /// </summary>
        /// <param name="resultPoints">The result points.</param>
        /// <returns></returns>
        public static IResultPointLayer Create(List<Point> resultPoints)
        {
            return new ResultPointLayer(resultPoints);
        }
    }
}
