using System.Collections.Generic;
using System.Linq;
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// Builds the nearest-element index over a set of elements, and the distance and bounds queries the indexes ask of an
    /// element; used by PlaneMeshSlicer, SpatialOctree and UniformGrid3.
    /// </summary>
    public static class NearestGrid3
    {
        /// <summary>
        /// An octree over the elements, its bounds those of the elements grown by a margin on every side, so that a
        /// flat set (the segments of one plane cut) still spans a volume.
        /// </summary>
        public static INearestGrid3 New<T>(IEnumerable<T> elements) where T : INearestGrid3Element
        {
            var items = elements.Cast<INearestGrid3Element>().ToList();
            var bounds = Rect3D.Empty;
            foreach (var e in items)
                bounds = Rect3D.Union(bounds, e.GetLimit());
            var margin = bounds.IsEmpty ? 1 : 1e-3 * System.Math.Max(bounds.SizeX, System.Math.Max(bounds.SizeY, bounds.SizeZ)) + 1e-6;
            var grid = new SpatialOctree();
            grid.SetElements(items, bounds.IsEmpty ? new Rect3D(0, 0, 0, 1, 1, 1)
                : new Rect3D(bounds.X - margin, bounds.Y - margin, bounds.Z - margin, bounds.SizeX + 2 * margin, bounds.SizeY + 2 * margin, bounds.SizeZ + 2 * margin));
            return grid;
        }

        /// <summary>The given number of elements nearest the point, nearest first.</summary>
        public static IEnumerable<INearestGrid3Element> GetElementsNearPoint2(this INearestGrid3 grid, Point3D point, int count) =>
            grid.QueryNearest(point).Take(count);

        public static double MeasureDistance(this INearestGrid3Element element, Point3D point) => element.GetDistance(point);

        /// <summary>A lower bound of the distance: that to the element's bounding box.</summary>
        public static double GetDistanceEstimateToElement(this INearestGrid3Element element, Point3D point) =>
            element.GetLimit().MinimumDistanceToBounds(point.X, point.Y, point.Z);

        public static Rect3D GetBoundingBox(this INearestGrid3Element element) => element.GetLimit();

        public static Point3D GetBoundingBoxCenter(this INearestGrid3Element element) => element.GetLimit().Center;
    }
}
