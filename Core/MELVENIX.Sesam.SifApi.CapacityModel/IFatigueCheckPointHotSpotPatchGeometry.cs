/*
 * Exposes per-key lists of distances to the XY plane and the average element thickness at the hot
 * spot.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public interface IFatigueCheckPointHotSpotPatchGeometry
    {
        SortedDictionary<int, List<double>> DistanceToTheXyPlane { get; }
        double AverageElementThicknessAtHotSpot { get; }

    }
}
