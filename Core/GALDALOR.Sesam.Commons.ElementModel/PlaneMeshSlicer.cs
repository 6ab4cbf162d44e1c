/*
 * Slices a quad mesh with planes and turns each cut into an ordered list of points. Execute stores
 * the mesh, its bounding box and two node-skipping flags in fields, and the private helpers depend
 * on those fields. FindCut splits each quad into two triangles. It collects one segment for each
 * crossing triangle and a zero-length segment for each node on the plane. It then chains the
 * segments end to end through a nearest grid, starting near the box ends. The points are then
 * thinned, and ends off y=0 may be pulled onto it. Optional cuts at minimum x and maximum z go
 * first and last.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons.Geometry.Evaluation;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// A cut segment stored in the nearest grid. GetDistance returns the squared distance from the
    /// segment: from its line for a point that projects within it, else from the nearer end.
    /// </summary>
    public record IntersectionSegment(Point3D P0, Point3D P1) : INearestGrid3Element
    {
        /// <summary>
        /// The squared form matches GeometryUtils.DistanceSquared in the two end cases, so all
        /// three branches return the same unit. FindNextLineSimple compares the result with
        /// 0.00001, which is a real distance of about 0.0032.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetDistance(Point3D point)
        {
            var line = new LineWith3D(P0, P1);
            var approximation = line.DeconstructPoint3D(point);
            var dist = approximation.LineLoc;
            if (dist >= 0.0 && dist <= 1.0)
                return approximation.Distance * approximation.Distance; // Inside line
            if (dist <= 0.0)
                return GeometryUtils.DistanceSquared(P0, point);
            return GeometryUtils.DistanceSquared(P1, point);
        }

        /// <summary>
        /// Returns the box spanned by the two ends. For a zero-length segment built from a node on
        /// the plane, this box is a single point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Rect3D GetLimit()
        {
            return Rect3D.FromPoints(P0, P1);
        }
    }

    /// <summary>
    /// Finding the cuts for a plane crossing a given mesh.
    /// </summary>
    public class PlaneMeshSlicer
    {
        /// <summary>
        /// Mesh from the last Execute; every helper below reads it, so they only work after Execute
        /// has set it.
        /// </summary>
        private TriangularMesh3D shape;
        private Rect3D shapeBounds;
        /// <summary>
        /// Copied from Execute's arguments. When set, FindCut skips mesh nodes lying on a plane
        /// whose normal has Y near -1 (first flag) or X near 1 (second flag), so those nodes add no
        /// zero-length segment.
        /// </summary>
        private bool removeBehindXz = false;
        private bool removeBehindYz = false;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlaneMeshSlicer()
        {
            Sections = new List<List<Point3D>>();
        }

        /// <summary>
        /// Gets proposed mesh sections from last execute.
        /// </summary>
        public List<List<Point3D>> Sections
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// Executes the cut command.
        /// </summary>
        /// <param name="femShape">FEM Model from Gml.</param>
        /// <param name="cutPlanes">Planes for cuts.</param>
        /// <returns>Error message or null if all went well.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Execute(TriangularMesh3D femShape, List<Plane> cutPlanes, bool addBowSternCuts = false,
                              bool removePointsBehindXz = false,
                              bool removePointsBehindYz = false)
        {
            // The fields are overwritten on every call, so a second Execute replaces the state of
            // the first; Sections is only replaced at the end.
            shape = femShape;
            shapeBounds = shape.GetBoundingBox().BoundingBox;
            removeBehindXz = removePointsBehindXz;
            removeBehindYz = removePointsBehindYz;
            var cutSectionPoints = new List<List<Point3D>>();
            foreach (var cutPlane in cutPlanes)
            {
                var result = new List<Point3D>();
                FindCut(cutPlane, result);
                if (result.Count == 1)
                {
                    // It goes through a node. It results in a single point...
                    result.Clear(); // Just ignore it.
                }

                // Planes that miss the mesh give an empty list and are left out, so Sections can
                // hold fewer lists than cutPlanes and the indices need not match.
                if (result.Count > 0)
                {
                    cutSectionPoints.Add(result);
                }
            }

            // The extra cuts are only computed when some plane produced points. Both use FindCut,
            // so the node-skipping flags apply to them too.
            if (addBowSternCuts && cutSectionPoints.Count > 0)
            {
                var sternCut = new List<Point3D>();
                var bowCut = new List<Point3D>();
                FindBowCut(bowCut);
                FindSternCut(sternCut);
                // Only add if there is a bow cut
                var fwpCut = cutSectionPoints.FirstOrDefault();
                // fwpCut is the first kept plane cut, read before the insert; the bow cut then
                // becomes index 0.
                if (fwpCut.Count > 0 && bowCut.Count > 0)
                {
                    cutSectionPoints.Insert(0, bowCut);
                }

                // Only add if there is a stern cut
                var aftCut = cutSectionPoints[cutSectionPoints.Count - 1];
                if (aftCut.Count > 0 && sternCut.Count > 0)
                {
                    cutSectionPoints.Add(sternCut);
                }
            }

            Sections = cutSectionPoints;

            return null;
        }


        /// <summary>
        /// Scales with the mesh: a box of 100 by 20 by 10 gives 0.01*10 + 0.00001*100 = 0.101. The
        /// value is recomputed from the mesh box on each call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetTolerance()
        {
            var so = shape.GetBoundingBox();
            var R = so.BoundingBox.Size;
            return 0.01*Math.Min(Math.Min(R.X, R.Y), R.Z) + 0.00001*Math.Max(Math.Max(R.X, R.Y), R.Z);
        }

        /// <summary>
        /// Chooses which coordinate ClipSegmentToSymmetryPlane tests: Y for XZ, X for YZ.
        /// </summary>
        private enum SymmetryPlane
        {
            XZ,
            YZ
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FindCut(Plane plane, List<Point3D> result)
        {
            // This is a set of records, so an identical segment (same ends in the same order) is
            // kept only once.
            var usedLines = new HashSet<IntersectionSegment>();
            // Find all segments from triangle/plane intersections.
            for (int i = 0; i < shape.Quads.Length; i++)
            {
                Point3D p0;
                Point3D p1;
                Point3D p2;
                Point3D p3;
                // The variables p0 to p3 are reused: first they hold the quad corners, then the
                // out results of FindIntersectionPoints, which is why q keeps the corners.
                shape.GetQuadPoints(i, out p0, out p1, out p2, out p3);
                var q = new FourNodedQuadWith3D(p0, p1, p2, p3);



                // Each quad is split into the triangles (P0,P1,P2) and (P0,P2,P3); each that
                // intersects adds its segment.
                if (FindIntersectionPoints(plane, new Triangle3D(q.P0, q.P1, q.P2), out p0,
                                                              out p1))
                {
                    // The order is important for getting the correct decomposition of the cross section.
                    if (q.ComputeArea() >= 0)
                    {
                        // The same quad area decides for both triangles: non-negative stores the
                        // crossing points in the order found, negative reverses them.
                        var line = new IntersectionSegment(p0, p1);
                        usedLines.Add(line);
                    }
                    else
                    {
                        var line = new IntersectionSegment(p1, p0);
                        usedLines.Add(line);

                    }
                }
                if (FindIntersectionPoints(plane, new Triangle3D(q.P0, q.P2, q.P3), out p0,
                                                                   out p1))
                {
                    // The order is important for getting the correct decomposition of the cross section.
                    if (q.ComputeArea() >= 0)
                    {
                        var line = new IntersectionSegment(p0, p1);
                        usedLines.Add(line);

                    }
                    else
                    {
                        var line = new IntersectionSegment(p1, p0);
                        usedLines.Add(line);
                    }
                }

            }

            // Add all points with plane.Evaluate == 0.0
            for (int pi = 0; pi < shape.Nodes.Length; pi++)
            {
                var p = shape.Nodes[pi];
                if (removeBehindXz && plane.Normal.Y.RoundedEquals(-1.0) &&
                    plane.CalculateDistanceToPoint(p).RoundedEquals(0.0)) continue;
                if (removeBehindYz && plane.Normal.X.RoundedEquals(1.0) &&
                    plane.CalculateDistanceToPoint(p).RoundedEquals(0.0)) continue;
                var d = Math.Abs(plane.Evaluate(p));
                // A node touching the plane from one side gives each triangle only one repeated
                // point and so no segment; this zero-length segment at its projection is what
                // records it.
                if (d < 0.00001)
                {
                    var pp = plane.ClosestPointTo(p);
                    var line = new IntersectionSegment(pp, pp);
                    usedLines.Add(line);
                }
            }
            if (usedLines.Count > 0)
            {
                // For planes whose normal X is near 1, the start weight ignores height and uses
                // only the distance to the nearer x end of the mesh box.
                bool bowSternCut = plane.Normal.X.RoundedEquals(1.0); // Will be treated as a special case.
                while (usedLines.Count > 0)
                {
                    // FindStartLine gets a copy of the remaining segments. It returns null only
                    // when none of them has a weight below double.MaxValue - 1.
                    IntersectionSegment line = FindStartLine(usedLines.ToList(), bowSternCut, out bool firstEnd);
                    if (line == null) break; // Not really needed..
                    var nglines0 = new List<IntersectionSegment>(usedLines);
                    // The grid is rebuilt from the segments still unused at the start of each
                    // chain. Segments consumed later stay in it, which is why FindNextLineSimple
                    // also checks usedLines.
                    INearestGrid3 ng = NearestGrid3.New<INearestGrid3Element>(nglines0);
                    // Index where this chain begins in result. Earlier chains from the same plane
                    // stay before it, so one result can hold several disconnected runs.
                    int numberOfFirstLine0 = result.Count;
                    if (firstEnd)
                    {
                        result.Add(line.P0);
                        result.Add(line.P1);
                    }
                    else
                    {
                        result.Add(line.P1);
                        result.Add(line.P0);
                    }


                    usedLines.Remove(line);
                    // Trace for firstEnd true: result gets P0, P1, then points beyond P1. The
                    // reverse turns that run into ..., P1, P0, and the second call appends points
                    // beyond P0. The chain therefore reads from one far end to the other.
                    ContinueLineRecursivelyWithStrategy(usedLines, line, !firstEnd, ng, result);
                    result.Reverse(numberOfFirstLine0, result.Count - numberOfFirstLine0);

                    ContinueLineRecursivelyWithStrategy(usedLines, line, firstEnd, ng, result);
                }
            }

            // Runs once after all chains. Consecutive points within 1e-3 are merged, then middle
            // points within 0.001 of the line through their neighbours are dropped, and finally
            // the ends are adjusted.
            PointSimplification.RemoveDuplicates(result, 1e-3);
            PointSimplification.RemoveCollinear(result);
            RemoveBowSternRedundantStartEndPoints(result);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool FindIntersectionPoints(Plane plane, Triangle3D triangle, out Point3D p0, out Point3D p1)
        {
            return FindIntersectionPointsTopology(plane, triangle, out p0, out p1);
        }

        /// <summary>
        /// Walks the edges (P1,P2), (P2,P3), (P3,P1) and returns the first two distinct crossing
        /// points. A triangle that meets the plane at one point only returns false, with both outs
        /// set to new Point3D().
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool FindIntersectionPointsTopology(Plane plane, Triangle3D triangle, out Point3D p0, out Point3D p1)
        {
            List<Point3D> resultPoints0 = new List<Point3D>();
            List<Point3D> resultPoints1 = new List<Point3D>();
            bool firstInitialized = false;

            for (int edgeIndex = 0; edgeIndex < 3; ++edgeIndex)
            {
                Point3D pA;
                Point3D pB;

                if (edgeIndex == 0)
                {
                    pA = triangle.P1;
                    pB = triangle.P2;
                }
                else if (edgeIndex == 1)
                {
                    pA = triangle.P2;
                    pB = triangle.P3;
                }
                else
                {
                    pA = triangle.P3;
                    pB = triangle.P1;
                }

                double da = plane.Evaluate(pA);
                double db = plane.Evaluate(pB);
             
                // Math.Sign is 0 for a vertex exactly on the plane. An edge with one end on the
                // plane therefore counts as crossing, while an edge lying in the plane does not.
                if (Math.Sign(da) != Math.Sign(db))
                {
                    if (IntersectLinePlane(plane, pA, pB, out var intersection))
                    {
                        // Snaps to the vertex when it already lies on the plane, so the point is
                        // the vertex itself rather than an interpolated copy.
                        if (pA == plane.ClosestPointTo(pA))
                        {
                            intersection = pA;
                        }
                        else if (pB == plane.ClosestPointTo(pB))
                        {
                            intersection = pB;
                        }

                        if (firstInitialized == false)
                        {
                            resultPoints0.Add(intersection);
                            firstInitialized = true;
                        }
                        else
                        {
                            // 10e-6 is 1e-5. A second point this close to the first is ignored, so
                            // two edges meeting at an on-plane vertex give only one point.
                            if (!resultPoints0.First().EqualsWithTolerance(intersection, 10e-6))
                            {
                                resultPoints1.Add(intersection);
                            }

                            if ((resultPoints1.Count > 0 && resultPoints0.Count > 0))
                            {
                                p0 = resultPoints0.First();
                                p1 = resultPoints1.First();
                                // A normal with |X| over 0.5 selects XZ, whose clip tests Y;
                                // otherwise YZ tests X. For example, normal (1,0,0) clips at y=0.
                                var planeType = Math.Abs(plane.Normal.X) > 0.5 ? SymmetryPlane.XZ : SymmetryPlane.YZ;
                                ClipSegmentToSymmetryPlane(ref p0, ref p1, planeType, plane);
                                return true;
                            }
                        }
                    }
                }
            }

            p0 = new Point3D();
            p1 = new Point3D();

            return false;
        }


        /// <summary>
        /// Moves the end of the segment lying above the symmetry plane onto the symmetry plane if the segment crosses it.
        /// </summary>
        /// <returns>true if the segment was clipped.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ClipSegmentToSymmetryPlane(ref Point3D p0, ref Point3D p1, SymmetryPlane planeType, Plane plane)
        {
            // Ends are classed by whether Y (XZ) or X (YZ) is above 0. Only a segment with one end
            // above 0 and the other at or below 0 is clipped.
            var isP0AboveSymmetryPlane = (planeType == SymmetryPlane.XZ ? p0.Y : p0.X) > 0;
            var isP1AboveSymmetryPlane = (planeType == SymmetryPlane.XZ ? p1.Y : p1.X) > 0;
            if (isP0AboveSymmetryPlane == isP1AboveSymmetryPlane)
            {
                return false;
            }

            Plane symmetryPlane = planeType == SymmetryPlane.XZ
                                      ? new OrientedPlane(new Point3D(0, 0, 0), new Vector3D(0, 1, 0))
                                      : new OrientedPlane(new Point3D(0, 0, 0), new Vector3D(1, 0, 0));
            if (!IntersectLinePlane(symmetryPlane, p0, p1, out var intersection))
            {
                return false;
            }

            // The end above 0 is replaced, so only the part at or below the symmetry plane
            // remains. Example with XZ: (0,2,0)-(0,-2,0) becomes (0,0,0)-(0,-2,0).
            if (isP0AboveSymmetryPlane)
            {
                p0 = intersection;
            }
            else
            {
                p1 = intersection;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IntersectLinePlane(Plane plane, Point3D lineStart, Point3D lineEnd, out Point3D intersection)
        {
            double e1 = plane.Evaluate(lineEnd);
            double e0 = plane.Evaluate(lineStart);

            if (Math.Sign(e0) != Math.Sign(e1))
            {
                Vector3D delta = lineEnd - lineStart;
                // Linear interpolation of the signed values: e0=2 and e1=-1 give t0=2/3. Differing
                // signs make e0-e1 non-zero, so the division is defined.
                double t0 = e0/(e0 - e1);
                intersection = lineStart + delta*t0;
                return true;
            }

            // With equal signs the segment doesn't cross; the out value is then the origin, and
            // callers act only on a true return.
            intersection = Point3D.Origin;
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ContinueLineRecursivelyWithStrategy(HashSet<IntersectionSegment> usedLines, IntersectionSegment line, bool firstEnd,
            INearestGrid3 nearestGrid, List<Point3D> cut)
        {
            // Extends the chain from one end of line until no unused segment touches that end or
            // the set is empty. Each step appends one point and removes one segment, so the loop
            // ends.
            while (usedLines.Count > 0)
            {
                var endpoint = firstEnd ? line.P0 : line.P1;
                var nextLineSimple = FindNextLineSimple(usedLines, line, firstEnd, endpoint, nearestGrid, GetTolerance());
                IntersectionSegment nextLine = nextLineSimple;
                IntersectionSegment result;
                bool nextLineFirstEnd;
                if (nextLineSimple == null)
                {
                    break;
                }

                result = nextLine;
                // The check compares the free end with nextLineSimple.P0, and the other end of
                // line with its P1. True means P0 is the joined end, so P1 is the new point.
                nextLineFirstEnd = GeometryUtils.ArePointingInSimilarDirections(line, firstEnd, nextLineSimple);
                nextLine = result;
                Point3D unconnectedPoint;
                if (nextLineFirstEnd)
                {
                    unconnectedPoint = nextLine.P1;
                }
                else
                {
                    unconnectedPoint = nextLine.P0;
                }

                cut.Add(unconnectedPoint);

                usedLines.Remove(nextLine);
                line = nextLine;
                // The new free end is the point just appended: P1 when nextLineFirstEnd is true,
                // which firstEnd false then selects.
                firstEnd = !nextLineFirstEnd;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IntersectionSegment FindNextLineSimple(HashSet<IntersectionSegment> usedLines, IntersectionSegment currentLine, Boolean firstEnd, Point3D endpoint, INearestGrid3 nearestGrid, Double connectionTolerance)
        {
            //Use nearest grid to improve performance..
            var candidates = nearestGrid.GetElementsNearPoint2(endpoint, 20);
            var bestCandiate = candidates.OfType<IntersectionSegment>().
                Where(l => !Equals(l, currentLine) && usedLines.Contains(l)).FirstOrDefault(l => l.GetDistance(endpoint) < 0.00001);

            return bestCandiate;
        }

        /// <summary>
        /// Returns the first segment of cutLines still in usedLines, always with fromFirstEnd true,
        /// or null when none remain.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IntersectionSegment FindNextUnusedStartLine(List<IntersectionSegment> cutLines, HashSet<IntersectionSegment> usedLines, out Boolean fromFirstEnd)
        {
            for (var i = 0; i < cutLines.Count; i++)
            {
                IntersectionSegment l = cutLines[i];
                if (usedLines.Contains(l))
                {
                    fromFirstEnd = true;
                    return l;
                }
            }
            fromFirstEnd = true;
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IntersectionSegment FindStartLine(List<IntersectionSegment> cutLines, Boolean bowSternCut, out Boolean firstEnd)
        {
            firstEnd = true;
            IntersectionSegment startline = null;
            Double startweight = double.MaxValue - 1;

            //For all the lines, find one with the 'most unique start point', given the cut type (bow/stern or not)
            foreach (IntersectionSegment l in cutLines)
            {
                Double w0 = GetStartPointWeight(l.P0, bowSternCut);
                Double w1 = GetStartPointWeight(l.P1, bowSternCut);

                // Each segment is scored by its better end, which becomes the start end. The
                // lowest score overall wins, and a score of exactly 0 stops the search at once.
                if (w0 <= w1)
                {
                    if (w0 < startweight)
                    {
                        startweight = w0;
                        startline = l;
                        firstEnd = true;
                        if (w0 == 0) break;
                    }
                }
                else
                {
                    if (w1 < startweight)
                    {
                        startweight = w1;
                        startline = l;
                        firstEnd = false;
                        if (w1 == 0) break;
                    }
                }
            }
            return startline;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Double GetStartPointWeight(Point3D p, Boolean bowSternCut)
        {
            shape.GetBoundingBox(out Point3D max, out Point3D min);
            // Example with the box running over x 0..100 and top z 20: a point at x=3, z=18 weighs
            // 3 for a bow/stern cut and 3 + 2 = 5 otherwise. Ends near an x end of the box and
            // near the top are preferred.
            Double w = Math.Min(Math.Abs(p.X - min.X), Math.Abs(p.X - max.X));
            return bowSternCut ? w : w + Math.Abs(p.Z - (max.Z));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FindBowCut(List<Point3D> result)
        {
            shape.GetBoundingBox(out Point3D max, out Point3D min);
            // Plane through the mesh's minimum x with normal +X. In FindCut this normal also
            // selects the bow/stern start weight, the XZ clip and the removeBehindYz skip.
            Plane planeYz = new OrientedPlane(new Point3D { X = min.X, Y = 0.0, Z = 0.0 }, new Vector3D { X = 1, Y = 0, Z = 0 });
            FindCut(planeYz, result);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FindSternCut(List<Point3D> result)
        {
            shape.GetBoundingBox(out Point3D max, out Point3D min);
            // Plane at the mesh's maximum z with normal +Z, so FindCut uses the YZ clip and the
            // height term in the start weights.
            Plane planeXz = new OrientedPlane(new Point3D { X = 0, Y = 0, Z = max.Z }, new Vector3D { X = 0, Y = 0, Z = 1 });

            FindCut(planeXz, result);
            // This rotates the closed loop so it starts at the point nearest y=0, and repeats that
            // start point at the end to close it.
            if (result.Exists(p => p.Y > 0.1) || result.Exists(p => p.Y < -0.1))
            {
                int bestIndex = 0;
                double bestY = double.MaxValue;
                for (int i = 0; i < result.Count; ++i)
                {

                    // Picks the first point with the smallest |y|; ties keep the earlier index.
                    if (Math.Abs(result[i].Y) < bestY)
                    {
                        bestY = Math.Abs(result[i].Y);
                        bestIndex = i;
                    }
                }

                List<Point3D> tmp = new List<Point3D>();
                for (int i = bestIndex; i < result.Count; ++i)
                {
                    tmp.Add(result[i]);
                }

                for (int i = 0; i < bestIndex; ++i)
                {
                    tmp.Add(result[i]);
                }

                if (result.Count > 0)
                    tmp.Add(tmp[0]);

                result.Clear();
                result.AddRange(tmp);
            }

            RemoveBowSternRedundantStartEndPoints(result);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveBowSternRedundantStartEndPoints(List<Point3D> cut)
        {

            // When an end lies more than 0.1 off the centre plane, it is moved along the line
            // through both ends to y=0; ends at one x (a transverse cut) keep that x. Ends at one y
            // never reach y=0 along that line, so they stay.
            if (cut.Count > 2)
            {
                var idx2 = cut.Count - 1;
                Point3D p0 = cut[0];
                Point3D p2 = cut[idx2];

                // Only ends with y above 0.1 move. When both qualify, the one with the smaller y
                // moves, and equal y leaves both in place.
                if (p0.Y > 0.1)
                {
                    if (p2.Y > 0.1)
                    {
                        if (p0.Y < p2.Y)
                        {
                            // With a = dx/dy, y=0 is met at x=b. Ends at (0,1) and (2,3) give a=1
                            // and b=-1.
                            double a = (p0.X - p2.X)/(p0.Y - p2.Y);
                            double b = p0.X - p0.Y*a;
                            cut[0] = new Point3D(b, 0, p0.Z);
                        }
                        else if (p2.Y < p0.Y)
                        {
                            double a = (p0.X - p2.X) / (p0.Y - p2.Y);
                            double b = p2.X - p2.Y * a;
                            cut[idx2] = new Point3D(b, 0, p2.Z);
                        }
                    }
                    else
                    {
                        // Here p2.Y is at most 0.1 while p0.Y exceeds it, so p0.Y - p2.Y is
                        // positive and the division is defined; the same holds for p2 in the
                        // branch below.
                        double a = (p0.X - p2.X) / (p0.Y - p2.Y);
                        double b = p0.X - p0.Y * a;
                        cut[0] = new Point3D(b, 0, p0.Z);
                    }
                }
                else
                {
                    if (p2.Y > 0.1)
                    {
                        double a = (p0.X - p2.X) / (p0.Y - p2.Y);
                        double b = p2.X - p2.Y * a;
                        cut[idx2] = new Point3D(b, 0, p2.Z);
                    }
                }
            }
        }
    }
}
