/*
 * Indexes elements in an octree so that QueryNearest can return candidates near a point, sorted by
 * measured distance. SetElements splits the root box at its centre into eight octants and files
 * each element index in every octant its bounding box overlaps. Octants holding at least sizeBound
 * indices are split again, down to maxDepth. Nodes refer to elements by position in the elements
 * array, so the array and tree are replaced together. QueryNearest walks octants best-first by
 * minimum distance to the point and collects indices from the leaves FindElements reaches.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class SpatialOctree : INearestGrid3
    {
        /// <summary>
        /// maxDepth caps how many split levels go below the root's children. sizeBound is the index
        /// count at which a child splits, so with the defaults a child holding 10 or more indices
        /// is split.
        /// </summary>
        private readonly int maxDepth;
        private readonly int sizeBound;
        private OctreeNode root;
        private INearestGrid3Element[] elements;

        public SpatialOctree(int maxDepth = 10, int sizeBound = 10)
        {
            this.maxDepth = maxDepth;
            this.sizeBound = sizeBound;
        }

        /// <summary>
        /// Any extent of zero or less leaves root null, and QueryNearest then yields nothing. The
        /// asserts expect each element's box centre, and then its whole box, to lie inside
        /// boundsHint.
        /// </summary>
        public void SetElements(IEnumerable<INearestGrid3Element> elementsToIndex, Rect3D boundsHint)
        {
            this.elements = elementsToIndex.ToArray();

            if (boundsHint.Width <= 0 || boundsHint.Height <= 0 || boundsHint.Depth <= 0)
            {
                this.root = null;
                return;
            }

            this.root = new OctreeNode(boundsHint, this, true);

            for (var i = 0; i < this.elements.Length; ++i)
            {
                Trace.Assert(boundsHint.Contains(this.elements[i].GetBoundingBoxCenter()));
                this.root.AddElementToRegions(elements[i].GetBoundingBox(), i);
            }

            // Splitting runs once after all elements are filed, so child counts are final when
            // compared with sizeBound.
            this.root.CreateSubRegions(0);
        }

        /// <summary>
        /// This is an iterator, so the search runs on the first MoveNext. The queue ends only when
        /// empty, so every node of the tree is popped once.
        /// </summary>
        public IEnumerable<INearestGrid3Element> QueryNearest(Point3D queryPoint)
        {
            if (this.root == null)
            {
                yield break;
            }

            //Set for distinct elements
            var elementIndices = new HashSet<int>();
            // Ties in distance are broken by hash code, because SortedSet treats entries that
            // compare equal as one. Without this, two octants at the same distance would collapse
            // into a single entry.
            var regions = new SortedSet<(double Distance, OctreeNode Region)>(Comparer<(double Distance, OctreeNode Region)>.Create((a, b) =>
            {
                var cmp = a.Distance.CompareTo(b.Distance);
                return cmp != 0 ? cmp : a.Region.GetHashCode().CompareTo(b.Region.GetHashCode());
            }))
            {
                (this.GetMinDistanceToOctant(queryPoint, root), root)
            };

            while (regions.Count > 0)
            {
                // Children are never nearer than their parent, since they lie inside it, so nodes
                // come off the queue in non-decreasing distance.
                var (d, subRegion) = regions.Min;
                regions.Remove(regions.Min);
                Trace.Assert(d == this.GetMinDistanceToOctant(queryPoint, subRegion));

                if (elementIndices.Count != 0 && d > 0)
                {
                    // We already have minimum one interesting candidate
                    var smallestEstimate = elementIndices
                        .Select(e => (Element: this.elements[e], Distance: this.elements[e].GetDistanceEstimateToElement(queryPoint)))
                        .OrderBy(x => x.Distance)
                        .First();

                    // This starts from the best candidate's estimate paired with the root, and any
                    // queued octant with a smaller distance replaces it. If none does, the root's
                    // distance, to the whole tree bounds, is the one measured.
                    var closestOctantDist = (smallestEstimate.Distance, this.root);

                    foreach (var region in regions)
                    {
                        closestOctantDist = region.Distance < closestOctantDist.Distance ? region : closestOctantDist;
                    }

                    var distanceToClosestOctant = this.GetMinDistanceToOctant(queryPoint, closestOctantDist.Item2);

                    // If the picked node lies farther out than the current one, queued nodes
                    // within that distance are searched now; the current node is still handled below.
                    if (distanceToClosestOctant > d)
                    {
                        // Uh ha .. smallest element is not inside the octant
                        foreach (var r in regions.Where(r => r.Distance <= distanceToClosestOctant))
                        {
                            foreach (var e in r.Region.FindElements(queryPoint))
                            {
                                elementIndices.Add(e);
                            }
                        }
                    }
                }

                // Add query element to subregion
                var results = subRegion.FindElements(queryPoint);
                // FindElements descends from this node to one leaf. The HashSet drops indices
                // already found through other nodes.
                foreach (var result in results)
                {
                    elementIndices.Add(result);
                }

                // Leaves stop here, while inner nodes queue all eight children with their
                // distances.
                if (subRegion.Regions == null)
                {
                    continue;
                }

                for (var i = 0; i < subRegion.Regions.Length; ++i)
                {
                    var r = subRegion.Regions[i];
                    regions.Add((this.GetMinDistanceToOctant(queryPoint, r), r));
                }
            }

            // The check above compared GetDistanceEstimateToElement values, but the final order
            // uses MeasureDistance. OrderBy keeps the HashSet's order for ties.
            var e1 = elementIndices
                .Select(i => (Element: this.elements[i], Distance: this.elements[i].MeasureDistance(queryPoint)))
                .OrderBy(x => x.Distance);

            foreach (var element in e1)
            {
                yield return element.Element;
            }
        }

        private double GetMinDistanceToOctant(Point3D point, OctreeNode node)
        {
            var bounds = node.GetBounds();
            return bounds.MinimumDistanceToBounds(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// A box split at its centre into eight octants. Leaves have Regions null and list the
        /// elements overlapping them. Inner nodes list in ElementIndices the elements that overlap
        /// several children or none, and bitRegions marks which children got any element.
        /// </summary>
        private class OctreeNode
        {
            internal readonly OctreeNode[] Regions;
            internal readonly List<int> ElementIndices;

            /// <summary>
            /// Bit i stands for child i, both in bitRegions and in the mask built per element.
            /// </summary>
            private static readonly byte[] BitVector = { 1, 2, 4, 8, 16, 32, 64, 128 };
            private readonly Rect3D bounds;
            private readonly Point3D pivot;
            private readonly SpatialOctree tree;
            private byte bitRegions;

            public OctreeNode(Rect3D bounds, SpatialOctree tree, bool init = false)
            {
                this.bounds = bounds;
                this.tree = tree;
                this.pivot = bounds.Center;
                this.ElementIndices = new List<int>();

                if (init)
                {
                    // Only nodes built with init get children, and those children stay leaves
                    // until CreateSubRegions replaces them.
                    this.Regions = new OctreeNode[8] {
                        new OctreeNode(BuildBoundsForRegion(0), tree),
                        new OctreeNode(BuildBoundsForRegion(1), tree),
                        new OctreeNode(BuildBoundsForRegion(2), tree),
                        new OctreeNode(BuildBoundsForRegion(3), tree),
                        new OctreeNode(BuildBoundsForRegion(4), tree),
                        new OctreeNode(BuildBoundsForRegion(5), tree),
                        new OctreeNode(BuildBoundsForRegion(6), tree),
                        new OctreeNode(BuildBoundsForRegion(7), tree),
                    };
                }

                // In the child index, bit 4 selects the upper X half, bit 2 the upper Z half and
                // bit 1 the upper Y half, matching FindRegion. Region 6 spans X pivot..Right, Y
                // Bottom..pivot and Z pivot..Front.
                Rect3D BuildBoundsForRegion(int region)
                {
                    var rightOfPivot = (region & 4) != 0;
                    var frontOfPivot = (region & 2) != 0;
                    var topOfPivot = (region & 1) != 0;

                    var min = new Point3D(
                        rightOfPivot ? this.pivot.X : bounds.Left,
                        topOfPivot ? this.pivot.Y : bounds.Bottom,
                        frontOfPivot ? this.pivot.Z : bounds.Back);
                    var max = new Point3D(
                        rightOfPivot ? bounds.Right : this.pivot.X,
                        topOfPivot ? bounds.Top : this.pivot.Y,
                        frontOfPivot ? bounds.Front : this.pivot.Z);

                    return Rect3D.Empty.Include(min).Include(max);
                }
            }

            internal Rect3D GetBounds()
            {
                return this.bounds;
            }

            /// <summary>
            /// A leaf returns its own list, not a copy. An inner node follows the query point's
            /// octant only if that child got any element, and otherwise returns a new empty list.
            /// The point need not lie inside this node, since FindRegion picks a side of each pivot
            /// anyway.
            /// </summary>
            public List<int> FindElements(Point3D queryPoint)
            {
                if (this.Regions == null)
                {
                    return this.ElementIndices;
                }

                // We only want to query the region if the query point falls inside this region
                var index = this.FindRegion(queryPoint);

                if ((this.bitRegions & BitVector[index]) > 0)
                {
                    return this.Regions[index].FindElements(queryPoint);
                }

                return new List<int>();
            }

            /// <summary>
            /// Each child at or above sizeBound becomes an inner node with the same bounds, its
            /// indices are re-filed one level down, and that node recurses. At maxDepth nothing
            /// more is split.
            /// </summary>
            public void CreateSubRegions(int currentDepth)
            {
                if (currentDepth >= this.tree.maxDepth)
                {
                    return;
                }

                for (var i = 0; i < this.Regions.Length; ++i)
                {
                    if (this.Regions[i].ElementIndices.Count >= this.tree.sizeBound)
                    {
                        var previous = this.Regions[i];
                        // Building a new node keeps the previous leaf's list available to re-file
                        // from.
                        this.Regions[i] = new OctreeNode(previous.bounds, this.tree, true);
                        foreach (var element in previous.ElementIndices)
                        {
                            this.Regions[i].FindBoxIntersections(tree.elements[element].GetBoundingBox(), element);
                        }
                        this.Regions[i].CreateSubRegions(currentDepth + 1);
                    }
                }
            }

            internal void AddElementToRegions(Rect3D elementBounds, int index)
            {
                Trace.Assert(this.bounds.Contains(elementBounds));
                this.FindBoxIntersections(elementBounds, index);
            }

            private static bool BoxContainsPoint(Rect3D box, Point3D point)
            {
                var pmin = new Point3D(box.Left, box.Bottom, box.Back);
                var pmax = new Point3D(box.Right, box.Top, box.Front);
                return
                    pmin.X <= point.X && point.X <= pmax.X &&
                    pmin.Y <= point.Y && point.Y <= pmax.Y &&
                    pmin.Z <= point.Z && point.Z <= pmax.Z;
            }

            private static bool BoxesOverlap(Rect3D a, Rect3D b)
            {
                return
                    a.Left <= b.Right && b.Left <= a.Right &&
                    a.Bottom <= b.Top && b.Bottom <= a.Top &&
                    a.Back <= b.Front && b.Back <= a.Front;
            }

            private void FindBoxIntersections(Rect3D box, int index)
            {
                var bitIntersections = (byte)0;

                for (var i = 0; i < this.Regions.Length; ++i)
                {
                    var region = this.Regions[i].bounds;

                    // The box is added to every child whose region it overlaps.
                    if (BoxesOverlap(region, box))
                    {
                        // Boundaries are inclusive, so a box that touches the pivot is
                        // counted in several children.
                        bitIntersections |= BitVector[i];
                        this.Regions[i].ElementIndices.Add(index);
                    }
                }

                this.bitRegions |= bitIntersections;

                // x & (x - 1) clears the lowest set bit, so it is non-zero only when two or more
                // children were hit. Mask 0b00000101 gives 4, so the index is also kept here;
                // 0b00001000 gives 0, so it is not. A mask of 0 is kept here too.
                if ((bitIntersections & (bitIntersections - 1)) > 0 || bitIntersections == 0)
                {
                    this.ElementIndices.Add(index);
                }
            }

            /// <summary>
            /// Points on a pivot plane go to the upper half. A point right of and above the pivot
            /// but behind it gives 4 + 0 + 1 = 5.
            /// </summary>
            private int FindRegion(Point3D point)
            {
                var rightOfPivot = point.X >= this.pivot.X ? 1 : 0;
                var topBoxOfPivot = point.Y >= this.pivot.Y ? 1 : 0;
                var frontBoxOfPivot = point.Z >= this.pivot.Z ? 1 : 0;
                return (rightOfPivot * 4) + (frontBoxOfPivot * 2) + topBoxOfPivot;
            }

            private void AddToRegion(int index, int region)
            {
                if ((this.bitRegions & BitVector[region]) == 0)
                {
                    this.bitRegions |= BitVector[region];
                    this.Regions[region].ElementIndices.Add(index);
                }
            }
        }
    }
}
