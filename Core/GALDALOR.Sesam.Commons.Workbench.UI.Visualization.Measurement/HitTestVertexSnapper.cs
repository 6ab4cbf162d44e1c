using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization.Measurement
{
    /// <summary>
    /// Shared utility for snapping a viewport hit-test result to a nearby vertex
    /// of the hit model's geometry. Walks the model tree upward from the hit leaf to find
    /// an enclosing CuboidModel (snaps to its center) or PolygonModel (nearest vertex),
    /// and also considers snap positions stored in model tags.
    /// Returns Point3D.Undefined when <paramref name="hit"/> is null, and the hit position
    /// when no snap candidate is found.
    /// </summary>
    internal static class HitTestVertexSnapper
    {
        /// <summary>
        /// Most-recently highlighted position from
        /// <c>PointPreviewHandler.PointHighlighted</c>.
        /// </summary>
        internal static Point3D LastHighlightedPosition { get; set; } = Point3D.Undefined;

        /// <summary>
        /// Subscribes to <c>PointPreviewHandler.PointHighlighted</c> so that
        /// <see cref="LastHighlightedPosition"/> is always up to date.
        /// </summary>
        static HitTestVertexSnapper()
        {
            // The static constructor hooks a static event that is never unhooked, so the
            // subscription lasts for the life of the process.
            PointPreviewHandler.PointHighlighted += pos => LastHighlightedPosition = pos;
        }

        internal static Point3D SnapToNearestVertex(PointHitTestResult hit)
        {
            if (hit == null)
                return Point3D.Undefined;

            // Cuboid / box: snap to its center.
            var cuboidModel = FindAncestorCuboidModel(hit.Model);
            // An enclosing cuboid with a non-empty rectangle always wins; its center is returned
            // without looking at tags or polygon vertices.
            if (cuboidModel != null && !cuboidModel.Rectangle.IsEmpty)
                return cuboidModel.Rectangle.Center;

            // When both a tagged snap position and a polygon vertex are present,
            // use whichever is closer to the hit; ties go to the tagged position.
            var taggedCandidate = FindNearestTaggedSnapPosition(hit.Model, hit.Position);
            var polyCandidate = FindNearestPolygonVertex(hit.Model, hit.Position);

            // Point3D.Undefined is detected by a NaN X coordinate.
            bool hasTag  = !double.IsNaN(taggedCandidate.X);
            bool hasPoly = !double.IsNaN(polyCandidate.X);

            if (hasTag && hasPoly)
                return DistanceSq(taggedCandidate, hit.Position) <= DistanceSq(polyCandidate, hit.Position)
                    ? taggedCandidate
                    : polyCandidate;

            if (hasTag)  return taggedCandidate;
            if (hasPoly) return polyCandidate;

            return hit.Position;
        }

        private static double DistanceSq(Point3D a, Point3D b)
        {
            double dx = a.X - b.X, dy = a.Y - b.Y, dz = a.Z - b.Z;
            return dx * dx + dy * dy + dz * dz;
        }

        private static Point3D FindNearestPolygonVertex(Model model, Point3D hitPosition)
        {
            var polyModel = FindAncestorPolygonModel(model);
            // A missing or empty Positions list means there is no polygon candidate.
            if (polyModel?.Positions == null || polyModel.Positions.Count == 0)
                return Point3D.Undefined;

            // Positions are in the polygon's local space and are moved into world space before
            // being compared with the world-space hit position.
            var worldXfm = ComputeWorldTransform(polyModel);
            double minDistSq = double.MaxValue;
            Point3D nearest = Point3D.Undefined;

            foreach (var pt in polyModel.Positions)
            {
                var wp = worldXfm.Transform(pt);
                double distSq = DistanceSq(wp, hitPosition);
                // A strict comparison means the first of several equally near vertices is kept.
                if (distSq < minDistSq)
                {
                    minDistSq = distSq;
                    nearest = wp;
                }
            }

            return nearest;
        }

        /// <summary>
        /// Walks the model tree from root and returns the nearest Point3D from any
        /// <see cref="Model.Tag"/> that holds an <c>IEnumerable&lt;Point3D&gt;</c>,
        /// measured in world space.
        /// Returns <see cref="Point3D.Undefined"/> when no tags are found.
        /// </summary>
        private static Point3D FindNearestTaggedSnapPosition(Model model, Point3D hitPosition)
        {
            // The search starts at the tree root, so tagged positions anywhere in the scene are
            // candidates, not only those on the hit branch.
            var root = model;
            while (root.Parent != null)
                root = root.Parent;

            double minDistSq = double.MaxValue;
            Point3D nearest = Point3D.Undefined;
            CollectNearestTaggedPosition(root, hitPosition, Matrix3D.Identity, ref minDistSq, ref nearest);
            return nearest;
        }

        private static void CollectNearestTaggedPosition(
            Model model,
            Point3D hitPosition,
            Matrix3D parentTransform,
            ref double minDistSq,
            ref Point3D nearest)
        {
            // The local transform is multiplied first and the parent's after it, matching the
            // leaf-to-root order used by ComputeWorldTransform.
            var worldXfm = model.Transform * parentTransform;

            // Only tags that are sequences of Point3D count as snap positions; all other tag
            // values are ignored.
            if (model.Tag is System.Collections.Generic.IEnumerable<Point3D> positions)
            {
                foreach (var pos in positions)
                {
                    var worldPos = worldXfm.Transform(pos);
                    double dx = worldPos.X - hitPosition.X;
                    double dy = worldPos.Y - hitPosition.Y;
                    double dz = worldPos.Z - hitPosition.Z;
                    double distSq = dx * dx + dy * dy + dz * dz;
                    if (distSq < minDistSq)
                    {
                        minDistSq = distSq;
                        nearest = worldPos;
                    }
                }
            }

            if (model is CompositeModel composite)
            {
                foreach (var child in composite.Children)
                    CollectNearestTaggedPosition(child, hitPosition, worldXfm, ref minDistSq, ref nearest);
            }
        }

        private static CuboidModel FindAncestorCuboidModel(Model model)
        {
            for (var current = model; current != null; current = current.Parent)
            {
                if (current is CuboidModel cuboid)
                    return cuboid;
            }
            return null;
        }

        private static PolygonModel FindAncestorPolygonModel(Model model)
        {
            for (var current = model; current != null; current = current.Parent)
            {
                if (current is PolygonModel polygon)
                    return polygon;
            }
            return null;
        }

        private static Matrix3D ComputeWorldTransform(Model model)
        {
            var result = model.Transform;
            var ancestor = model.Parent;
            while (ancestor != null)
            {
                // Each ancestor's transform is applied after the accumulated child transform, from
                // the leaf out to the root.
                result = result * ancestor.Transform;
                ancestor = ancestor.Parent;
            }
            return result;
        }
    }
}
