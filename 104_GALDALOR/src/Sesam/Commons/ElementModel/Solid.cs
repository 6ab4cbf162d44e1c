/*
 * Solid element shapes (linear and isoparametric hexahedra, tetrahedra and prisms) are described
 * here by static tables of local node indices, and GetFaceArray and GetLineArray choose a table by
 * TopologyClass. GetFaces reads the element's load data for one load case. It maps each loaded
 * face through FaceMap and FindIndex to a UsedFaces entry and turns local indices into node
 * numbers. GetTriangles and GetCenterPoints both build on that face list, and the two
 * GetMassMatrix overloads keep or drop the whole element's mass by testing its points against cut
 * planes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class Solid : Panel
    {
        /// <summary>
        /// Six faces of the 20-node hexahedron, each listing eight local indices (0..19) around the
        /// face with corners and midside nodes alternating; the bottom row lists nodes 0..7 in
        /// reverse order.
        /// </summary>
        private static readonly int[,] IsoparametricHexahedronFaces = new int[,] { { 6, 7, 0, 8, 12, 19, 18, 11 }, { 2, 3, 4, 10, 16, 15, 14, 9 }, { 0, 1, 2, 9, 14, 13, 12, 8 }, { 4, 5, 6, 11, 18, 17, 16, 10 }, { 2, 1, 0, 7, 6, 5, 4, 3 }, { 12, 13, 14, 15, 16, 17, 18, 19 } };
        /// <summary>
        /// Twelve edges, each given as corner, midside node, corner.
        /// </summary>
        private static readonly int[,] IsoparametricHexahedronLines = new int[,] { { 0, 1, 2 }, { 2, 3, 4 }, { 4, 5, 6 }, { 6, 7, 0 }, { 0, 8, 12 }, { 2, 9, 14 }, { 4, 10, 16 }, { 6, 11, 18 }, { 12, 13, 14 }, { 14, 15, 16 }, { 16, 17, 18 }, { 18, 19, 12 } };
        /// <summary>
        /// The first twelve rows repeat the edge table; the other twelve pair two midside nodes and
        /// put -1 in the unused third slot. GetLineArray returns this table for topology class 7.
        /// </summary>
        private static readonly int[,] IsoparametricHexahedronLoadLines = new int[,] { { 0, 1, 2 }, { 2, 3, 4 }, { 4, 5, 6 }, { 6, 7, 0 }, { 0, 8, 12 }, { 2, 9, 14 }, { 4, 10, 16 }, { 6, 11, 18 }, { 12, 13, 14 }, { 14, 15, 16 }, { 16, 17, 18 }, { 18, 19, 12 }, { 7, 3, -1 }, { 5, 1, -1 }, { 8, 9, -1 }, { 1, 13, -1 }, { 9, 10, -1 }, { 3, 15, -1 }, { 10, 11, -1 }, { 5, 17, -1 }, { 11, 8, -1 }, { 7, 19, -1 }, { 19, 15, -1 }, { 13, 17, -1 } };
        /// <summary>
        /// Three quadrilateral sides with eight indices each, then the two triangular ends with six
        /// indices padded by -1, -1 so every row fits the eight-column array.
        /// </summary>
        private static readonly int[,] IsoparametricPrismFaces = new int[,] { { 2, 3, 4, 8, 13, 12, 11, 7 }, { 4, 5, 0, 6, 9, 14, 13, 8 }, { 0, 1, 2, 7, 11, 10, 9, 6 }, { 4, 3, 2, 1, 0, 5, -1, -1 }, { 9, 10, 11, 12, 13, 14, -1, -1 } };
        private static readonly int[,] IsoparametricPrismLines = new int[,] { { 0, 1, 2 }, { 2, 3, 4 }, { 4, 5, 0 }, { 0, 6, 9 }, { 2, 7, 11 }, { 4, 8, 13 }, { 9, 10, 11 }, { 11, 12, 13 }, { 13, 14, 9 } };
        private static readonly int[,] IsoparametricPrismLoadLines = new int[,] { { 0, 1, 2 }, { 2, 3, 4 }, { 4, 5, 0 }, { 0, 6, 9 }, { 2, 7, 11 }, { 4, 8, 13 }, { 9, 10, 11 }, { 11, 12, 13 }, { 13, 14, 9 }, { 6, 7, -1 }, { 7, 8, -1 }, { 3, 12, -1 }, { 8, 6, -1 }, { 5, 14, -1 } };
        /// <summary>
        /// Four faces of the ten-node tetrahedron with six indices each; node 9 is shared by the
        /// three side faces.
        /// </summary>
        private static readonly int[,] IsoparametricTetrahedronFaces = new int[,] { { 2, 3, 4, 8, 9, 7 }, { 4, 5, 0, 6, 9, 8 }, { 0, 1, 2, 7, 9, 6 }, { 0, 5, 4, 3, 2, 1 } };
        private static readonly int[,] IsoparametricTetrahedronLines = new int[,] { { 0, 1, 2 }, { 2, 3, 4 }, { 4, 5, 0 }, { 0, 6, 9 }, { 2, 7, 9 }, { 4, 8, 9 } };
        /// <summary>
        /// Top face, four side faces, then the bottom face, which is listed as 0, 3, 2, 1 in
        /// reverse order.
        /// </summary>
        private static readonly int[,] LinearHexahedronFaces = new int[,] { { 4, 5, 6, 7 }, { 0, 1, 5, 4 }, { 1, 2, 6, 5 }, { 2, 3, 7, 6 }, { 3, 0, 4, 7 }, { 0, 3, 2, 1 } };
        private static readonly int[,] LinearHexahedronLines = new int[,] { { 0, 1 }, { 1, 2 }, { 2, 3 }, { 3, 0 }, { 0, 4 }, { 1, 5 }, { 2, 6 }, { 3, 7 }, { 4, 5 }, { 5, 6 }, { 6, 7 }, { 7, 4 } };
        /// <summary>
        /// Row i is the face opposite corner i. For example, row 0 {2,1,3} leaves out node 0.
        /// </summary>
        private static readonly int[,] TetraederFaces = new int[,] { { 2, 1, 3 }, { 0, 2, 3 }, { 1, 0, 3 }, { 0, 1, 2 } };
        private static readonly int[,] TetraederLines = new int[,] { { 0, 1 }, { 1, 2 }, { 2, 0 }, { 0, 3 }, { 1, 3 }, { 2, 3 } };
        /// <summary>
        /// Three quadrilateral sides followed by the two triangular ends, which put -1 in the
        /// fourth column.
        /// </summary>
        private static readonly int[,] TriangularPrismFaces = new int[,] { { 1, 2, 5, 4 }, { 2, 0, 3, 5 }, { 0, 1, 4, 3 }, { 2, 1, 0, -1 }, { 3, 4, 5, -1 } };
        private static readonly int[,] TriangularPrismLines = new int[,] { { 0, 1 }, { 1, 2 }, { 2, 0 }, { 0, 3 }, { 1, 4 }, { 2, 5 }, { 3, 4 }, { 4, 5 }, { 5, 3 } };
        /// <summary>
        /// The per-key hydro pressure flags are created only when they are first read, through the
        /// properties below.
        /// </summary>
        private Dictionary<int, bool[]> _hydroPressureSide;
        private Dictionary<int, bool> _positiveHydroPressure;

        /// <summary>
        /// The getter creates an empty dictionary on first use, so a read never returns null. The
        /// setter throws ArgumentNullException on null.
        /// </summary>
        private Dictionary<int, bool[]> HydroPressureSide
        {
            get
            {
                if (_hydroPressureSide == null)
                {
                    _hydroPressureSide = new Dictionary<int, bool[]>();
                }
                return _hydroPressureSide;
            }
            set
            {
                if (value == null)
                {
                    var text = "Value of596";
                    throw new ArgumentNullException(text);
                }
                _hydroPressureSide = value;
            }
        }

        /// <summary>
        /// Same lazy-create and null-rejecting pattern as HydroPressureSide.
        /// </summary>
        private Dictionary<int, bool> PositiveHydroPressure
        {
            get
            {
                if (_positiveHydroPressure == null)
                {
                    _positiveHydroPressure = new Dictionary<int, bool>();
                }
                return _positiveHydroPressure;
            }
            set
            {
                if (value == null)
                {
                    var text = "Value of596";
                    throw new ArgumentNullException(text);
                }
                _positiveHydroPressure = value;
            }
        }

        /// <summary>
        /// Maps solid element type codes to node counts, for example 1002 gives 8 and 1003 gives 3.
        /// Any code not listed, including 1005, throws ArgumentOutOfRangeException.
        /// </summary>
        public static int GetNumberOfNodes(int eltyp)
        {
            switch (eltyp)
            {
                case 1001:
                    return 4;
                case 1002:
                    return 8;
                case 1003:
                    return 3;
                case 1004:
                    return 6;
                case 1006:
                    return 6;
                case 1007:
                    return 8;
                case 1008:
                    return 4;
                case 1009:
                    return 4;
            }
            throw new ArgumentOutOfRangeException(String.Format("Unknown S element type {0}", eltyp));
        }

        /// <summary>
        /// Forwards to AddDummyLoads with the last two arguments fixed at 1 and false.
        /// </summary>
        public override void AddDummyHydroPressure(int llc, int side, double load)
        {
            AddDummyLoads(llc, side, load, 1, false);
        }

        /// <summary>
        /// With no plane, the base result is returned unchanged. With a plane, the element's points
        /// are moved into the plane's frame. If any point has Z above zero, the full uncut mass
        /// comes from the base class; otherwise the result is null. The element is therefore kept
        /// whole or dropped, never split.
        /// </summary>
        public override MassMatrix GetMassMatrix(SuperElement parent, Plane? crossSection, Double? inputDensity = null)
        {
            if (!crossSection.HasValue)
            {
                return base.GetMassMatrix(parent, crossSection, inputDensity);
            }
            var points = default(Point3D[]);
            crossSection.Value.TransformPoints(new ElementData(this, parent).GetPoints(parent), false, out points);
            if (points.Any(p => p.Z > 0.0))
            {
                return base.GetMassMatrix(parent, null, inputDensity);
            }
            return null;
        }

        /// <summary>
        /// A null or empty list behaves like no plane. Otherwise planes are tried in list order,
        /// and the first one with any element point above it is passed to the single-plane
        /// overload, which transforms the points again. If no plane qualifies, the result is null.
        /// </summary>
        public override MassMatrix GetMassMatrix(SuperElement parent, IList<Plane> crossSections, Double? inputDensity = null)
        {
            if (crossSections == null || crossSections.Count == 0)
            {
                return GetMassMatrix(parent, (Plane?)null, inputDensity);
            }
            var elementPoints = new ElementData(this, parent).GetPoints(parent);
            foreach (var plane in crossSections)
            {
                var points = default(Point3D[]);
                plane.TransformPoints(elementPoints, false, out points);
                if (points.Any(p => p.Z > 0.0))
                {
                    return GetMassMatrix(parent, (Plane?)plane, inputDensity);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when the element has no load data or does not carry load case llc.
        /// Otherwise it gives one centroid per face from GetFaces, in the same order.
        /// </summary>
        public override Point3D[] GetCenterPoints(SuperElement parent, int llc)
        {
            var data = new ElementData(this, parent);
            if (data.LoadData == null)
            {
                return null;
            }
            if (!data.LoadCases.Contains(llc))
            {
                return null;
            }
            var centerPoints = new Point3D[GetFaces(llc).Count];
            var faceIndex = 0;
            foreach (var face in GetFaces(llc))
            {
                double x = 0.0;
                double y = 0.0;
                double z = 0.0;
                var count = 0;
                // Face entries are 1-based node numbers, so node 5 reads NodeCoordinates[4]. The
                // -1 padding on triangular faces is skipped and left out of the count, so
                // {3,5,7,-1} averages three points.
                foreach (var node in face)
                {
                    if (node < 0)
                    {
                        continue;
                    }
                    x += data.NodeCoordinates[node - 1].X;
                    y += data.NodeCoordinates[node - 1].Y;
                    z += data.NodeCoordinates[node - 1].Z;
                    count++;
                }
                x /= (double)count;
                y /= (double)count;
                z /= (double)count;
                centerPoints[faceIndex++] = new Point3D(x, y, z);
            }
            return centerPoints;
        }

        /// <summary>
        /// Splits each face as a fan into a flat array of node numbers, three per triangle.
        /// Triangle (0,1,2) is always added, and (2,3,0) is added when a fourth entry is present.
        /// For example, {10,11,12,13} gives 10,11,12,12,13,10 and {10,11,12,-1} gives only
        /// 10,11,12.
        /// </summary>
        public override Int32[] GetTriangles(Int32 llc)
        {
            var triangles = new List<int>();
            foreach (var face in GetFaces(llc))
            {
                if (face.Length >= 3)
                {
                    triangles.Add(face[0]);
                    triangles.Add(face[1]);
                    triangles.Add(face[2]);
                    if (face.Length == 4 && face[3] != -1)
                    {
                        triangles.Add(face[2]);
                        triangles.Add(face[3]);
                        triangles.Add(face[0]);
                    }
                }
            }
            return triangles.ToArray();
        }

        /// <summary>
        /// Wraps the list-filling overload in a new list.
        /// </summary>
        public IList<Int32[]> GetFaces(Int32 llc)
        {
            var list = new List<int[]>();
            GetFaces(llc, list);
            return list;
        }

        /// <summary>
        /// Adds nothing for load case 0, ALL_LC, topology class 0 or an element without load data.
        /// For each load item of llc, the item's face is mapped through FaceMap and then FindIndex
        /// with TopologyClass to a UsedFaces entry. Each row of that entry becomes one four-slot
        /// face of node numbers appended to faces.
        /// </summary>
        public override void GetFaces(int llc, IList<int[]> faces)
        {
            if (llc == 0 || llc == ALL_LC)
            {
                return;
            }
            if (TopologyClass == 0)
            {
                return;
            }
            var data = new ElementData(this, null);
            if (data.LoadData == null)
            {
                return;
            }
            foreach (var item in data.LoadData.GetForLoadCase(llc))
            {
                var usedFacesIndex = FindIndex(TopologyClass, data.LoadData.FaceMap[item.Face]);
                foreach (var face in UsedFaces[usedFacesIndex])
                {
                    // Slots start at -1, so triangular faces keep -1 in the last slot, and
                    // GetTriangles and GetCenterPoints rely on that marker.
                    var faceNodes = Enumerable.Repeat(-1, 4).ToArray();
                    for (var i = 0; i < 4; i++)
                    {
                        // A -1 in the local row ends the face early.
                        if (face[i] == -1)
                        {
                            break;
                        }
                        // With MeshOrder, local indices map to node numbers in their given order.
                        // Otherwise the winding is reversed while the first node stays first.
                        if (UsedFaces[usedFacesIndex].MeshOrder)
                        {
                            faceNodes[i] = Nodes[face[i]];
                        }
                        else
                        {
                            var count = face[3] == -1 ? 3 : 4;
                            // For count 4 the slots are i=0→0, 1→3, 2→2, 3→1, so a,b,c,d becomes
                            // a,d,c,b. For count 3 the slots are 0→0, 1→2, 2→1.
                            var slot = (count - i) % count;
                            faceNodes[slot] = Nodes[face[i]];
                        }
                    }
                    faces.Add(faceNodes);
                }
            }
        }

        public override Boolean IsContainedInLoadCase(Int32 llc)
        {
            return true;
        }

        /// <summary>
        /// Class 0 has no faces. Class 7 shares the 20-node hexahedron faces, classes 8 and 9 share
        /// the four-node tetrahedron faces, and any other class throws.
        /// </summary>
        protected override int[,] GetFaceArray()
        {
            switch (TopologyClass)
            {
                case 0:
                    return null;
                case 1:
                    return LinearHexahedronFaces;
                case 2:
                    return IsoparametricHexahedronFaces;
                case 3:
                    return TetraederFaces;
                case 4:
                    return IsoparametricTetrahedronFaces;
                case 5:
                    return TriangularPrismFaces;
                case 6:
                    return IsoparametricPrismFaces;
                case 7:
                    return IsoparametricHexahedronFaces;
                case 8:
                    return TetraederFaces;
                case 9:
                    return TetraederFaces;
                default:
                    var text = string.Format("Unknown topology class {0}", TopologyClass);
                    throw new ArgumentOutOfRangeException(text);
            }
        }

        /// <summary>
        /// Matches GetFaceArray except for class 7, which gets the load-line table with the extra
        /// midside pairs instead of the plain hexahedron edges.
        /// </summary>
        protected override int[,] GetLineArray()
        {
            switch (TopologyClass)
            {
                case 0:
                    return null;
                case 1:
                    return LinearHexahedronLines;
                case 2:
                    return IsoparametricHexahedronLines;
                case 3:
                    return TetraederLines;
                case 4:
                    return IsoparametricTetrahedronLines;
                case 5:
                    return TriangularPrismLines;
                case 6:
                    return IsoparametricPrismLines;
                case 7:
                    return IsoparametricHexahedronLoadLines;
                case 8:
                    return TetraederLines;
                case 9:
                    return TetraederLines;
                default:
                    var text = string.Format("Unknown topology class {0}", TopologyClass);
                    throw new ArgumentOutOfRangeException(text);
            }
        }

        /// <summary>
        /// Solids give no hydro pressure arrows, so callers receive null.
        /// </summary>
        public override IList<Ray3D> GetHydroPressureArrows(SuperElement parent, Int32 lc)
        {
            return null;
        }
    }
}
