namespace GALDALOR.Sesam.Commons.ElementModel {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using OBBEBEX.One.Geometry;
    using GALDALOR.Belvara.Commons.ElementModel;
    using GALDALOR.Sesam.Commons.Geometry.Evaluation;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// This class represents panels with mass and pressure fields of various types.
    /// </summary>
    public class Plate : Panel {
        #region Constructors

        /// <exclude />
        public Plate() {

        }
        /// <exclude />
        private static readonly int[,] AxisymmetricQuadShellFaces = { { 0, 4, 1, 5, 2, 6, 3, 7 } };

        /// <exclude />
        private static readonly int[,] AxisymmetricQuadShellLines = {
            { 1, 5, 2 },
            { 4, 6, -2 },
            { 0, 7, 3 },
            { 0, 4, 1 },
            { 7, 5, -2 },
            { 3, 6, 2 },
        };

        /// <exclude />
        private static readonly int[] AxisymmetricQuadShellTriangles = {
            0, 4, 7, 4, 1, 5, 5, 2, 6, 6, 3, 7, 4, 5, 6, 4, 6, 7
        };

        /// <exclude />
        private static readonly int[,] CurvedQuadShellFaces = { { 0, 1, 2, 3, 4, 5, 6, 7 } };

        /// <exclude />
        private static readonly int[,] CurvedQuadShellLines = {
            { 2, 3, 4 },
            { 1, 5, -2 },
            { 0, 7, 6 },
            { 6, 5, 4 },
            { 7, 3, -2 },
            { 0, 1, 2 },
        };

        /// <exclude />
        private static readonly int[] CurvedQuadShellTriangles = {
            0, 1, 7, 1, 2, 3, 3, 4, 5, 5, 6, 7, 1, 3, 5, 1, 5, 7
        };

        /// <exclude />
        private static readonly int[,] CurvedTriangularShellFaces = { { 0, 3, 1, 4, 2, 5 } };

        /// <exclude />
        private static readonly int[,] CurvedTriangularShellLines = {
            { 1, 4, 2 },
            { 0, 5, 2 },
            { 0, 3, 1 },
        };

        /// <exclude />
        private static readonly int[] CurvedTriangularShellTriangles = {
            0, 3, 5, 3, 1, 4, 3, 4, 5, 5, 4, 2
        };

        /// <exclude />
        private static readonly int[,] NineNodedShellFaces = { { 0, 1, 2, 3, 4, 5, 6, 7 } };

        /// <exclude />
        private static readonly int[,] NineNodedShellLines = {
            { 2, 3, 4 },
            { 1, 8, 5 },
            { 0, 7, 6 },
            { 6, 5, 4 },
            { 7, 8, 3 },
            { 0, 1, 2 },
        };

        /// <exclude />
        private static readonly int[] NineNodedShellTriangles = {
            0, 1, 7, 1, 8, 7, 1, 2, 8, 2, 3, 8, 7, 8, 6, 8, 5, 6, 8, 3, 5, 3, 4, 5
        };

        /// <exclude />
        private static readonly int[,] QuadShellFaces = { { 0, 1, 2, 3 } };

        /// <exclude />
        private static readonly int[,] QuadShellLines = {
            { 0, 1 },
            { 1, 2 },
            { 2, 3 },
            { 3, 0 },
        };

        /// <exclude />
        private static readonly int[] QuadShellTriangles = {
            0, 1, 3, 3, 1, 2,
        };

        /// <exclude />
        private static readonly int[,] TriangleShellFaces = { { 0, 1, 2 } };

        /// <exclude />
        private static readonly int[,] TriangleShellLines = {
            { 1, 2 },
            { 0, 2 },
            { 0, 1 },
        };
        /// <exclude />
        private static readonly int[] TriangleShellTriangles = { 0, 1, 2 };
        #endregion Constructors

        #region Members
        /// <summary>
        /// This field is never read or written inside this class; the PositiveHydroPressure
        /// property keeps its own storage.
        /// </summary>
        private Dictionary<int, bool> posHydroPres;
        #endregion Members
        /// <summary>
        /// Keyed by int with a bool per key. It is assignable only here and null until then.
        /// </summary>
        public Dictionary<int, bool> PositiveHydroPressure {
            // The getter returns the stored dictionary itself, so callers that change it change
            // what the plate holds.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }
        /// <summary>
        /// Gets or sets the node thicknesses of the element.
        /// </summary>
        /// <value>
        /// The thickness values are given in Hiamod/WADAM side conventions.
        /// [0] = T1: Corresponds to soft side (-).
        /// [1] = T2: Corresponds to hard side (+).
        /// </value>
        public Thickness[] Thicknesses {
            // Without node thicknesses of its own, the plate's element thickness stands at every node.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return thicknesses ?? (Thickness == null ? Array.Empty<Thickness>() : Nodes.Select(n => Thickness).ToArray()); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { thicknesses = value; }
        }

        private Thickness[] thicknesses;

        /// <summary>
        /// A plate of the element type number (0 for none) on the nodes of the given external numbers, with a
        /// thickness at each node; the super element it is built into joins the numbers to its nodes.
        /// </summary>
        public Plate(int typeNumber, Material material, int[] nodes, bool[] separateSideMidpoints, Thickness[] thicknesses) {
            ElementType = typeNumber;
            Material = material;
            Nodes = nodes.Select(n => new Node { ExternalNodeNumber = n }).ToArray();
            SeparateSideMidpoints = separateSideMidpoints;
            Thicknesses = thicknesses;
            Thickness = thicknesses.FirstOrDefault();
        }

        /// <summary>The element type number (ELTYP).</summary>
        public int TypeNumber => ElementType;

        public ElementType Type => (ElementType)ElementType;

        /// <summary>For each node, whether it is a side midpoint kept apart from its neighbours.</summary>
        public bool[] SeparateSideMidpoints { get; set; }

        /// <summary>Whether the hydro pressure is positive, by load case.</summary>
        public Dictionary<int, bool> PositiveHydroPressureOnLLC => PositiveHydroPressure ??= new Dictionary<int, bool>();

        public void SetHydroPressureOnLLC(int llc, bool positive) => PositiveHydroPressureOnLLC[llc] = positive;

        /// <summary>
        /// The thickness in millimetres (model lengths in metres) at node <paramref name="node"/>, moved the fraction
        /// <paramref name="towardsNext"/> towards the next node, linearly between the node thicknesses.
        /// </summary>
        public (double value, int integrationPoints) GetInterpolatedThickness(double node, double towardsNext) {
            Thickness[] t = Thicknesses;
            if (t.Length == 0)
                return (0, 0);
            int i = (int)Math.Floor(node) % t.Length;
            double f = node - Math.Floor(node) + towardsNext;
            return (1000 * (t[i].Value + f * (t[(i + 1) % t.Length].Value - t[i].Value)), t[i].NumberOfIntegrationPoints);
        }
        #region Info

        /// <summary>
        /// Gets the number of nodes given an element type.
        /// </summary>
        /// <param name="elementType">The element type.</param>
        /// <returns>Number of nodes.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetNumberOfNodes(int elementType) {
            // Returns 0 for every element type, unlike the node counts that the static face and
            // line tables imply, such as 8 for the curved quad.
            return 0;
        }

        /// <summary>
        /// Adds dummy hydro pressure to the plate element, given a loadcase number, side and load value
        /// </summary>
        /// <param name="llc">Loadcase number</param>
        /// <param name="side">Side</param>
        /// <param name="load">Hydro load value</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void AddDummyHydroPressure(int llc, int side, double load) { }

        /// <summary>
        /// Returns the center points of the elements.
        /// </summary>
        /// <param name="parent">The parent SuperElement</param>
        /// <param name="llc">Loadcase number</param>
        /// <returns>The center points</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Point3D[] GetCenterPoints(SuperElement parent, int llc) {
            // Returns null for any parent and load case, so center points cannot be indexed
            // without a null check.
            return null;
        }

        /// <summary>
        /// Gets the faces of the element, given a load case number.
        /// </summary>
        /// <param name="llc">The load case number</param>
        /// <param name="faces">The faces list</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void GetFaces(int llc, IList<int[]> faces) { }

        /// <summary>
        /// Gets the hyrdo pressure arrows for the Plate element.
        /// </summary>
        /// <param name="parent">The parent SuperElement</param>
        /// <param name="lc">The load case id</param>
        /// <returns>A list of hydro pressure Ray3D's</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IList<Ray3D> GetHydroPressureArrows(SuperElement parent, int lc) {
            // Returns null rather than an empty list when there are no arrows, so callers must
            // check for null before counting or iterating.
            return null;
        }

        /// <summary>
        /// Gets the hydro pressure side normals for the element, if applicable.
        /// </summary>
        /// <param name="parent">The parent SuperElement</param>
        /// <param name="loadCaseNo">The load case no</param>
        /// <param name="centers">The centers</param>
        /// <param name="normals">The normals</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void GetHydroPressureSideNormals(SuperElement parent, int loadCaseNo, out Point3D[] centers, out Vector3D[] normals) {
            // Both out parameters must be assigned before returning. They come back null here.
            centers = default;
            // Callers get null normals as well, so centers and normals stay paired, both null.
            normals = default;
        }

        /// <summary>
        /// Gets the thicknesses pr node.
        /// </summary>
        /// <returns>A list of thicknesses</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double[] GetNodeThicknesses() {
            // Returns null, so no per-node thickness array is produced.
            return null;
        }

        /// <summary>
        /// Gets the mass matrix of the element in terms of a 6x6 matrix containing both mass and inertia.
        /// </summary>
        /// <param name="parent">The owning super element.</param>
        /// <param name="crossSection">The cross section.</param>
        /// <param name="inputDensity">The input density.</param>
        /// <returns>The mass matrix of the element.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override MassMatrix GetMassMatrix(SuperElement parent, Plane? crossSection, double? inputDensity = null) {
            return base.GetMassMatrix(parent, crossSection, inputDensity);
        }

        /// <summary>
        /// Gets the mass matrix of the element in terms of a 6x6 matrix containing both mass and inertia.
        /// </summary>
        /// <param name="parent">The owning super element.</param>
        /// <param name="crossSections">The cross sections.</param>
        /// <param name="inputDensity">The input density.</param>
        /// <returns>The mass matrix of the element.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override MassMatrix GetMassMatrix(SuperElement parent, IList<Plane> crossSections, double? inputDensity = null) {
            return base.GetMassMatrix(parent, crossSections, inputDensity);
        }

        /// <summary>
        /// Builds a triangulated mesh.
        /// </summary>
        /// <param name="parent">The parent super element.</param>
        /// <returns>The mesh.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private TriangularMesh3D BuildMesh(SuperElement parent) {
            // Returns null, so any clipping or area step that starts from this mesh receives null.
            return null;
        }

        /// <summary>
        /// Clips a mesh with a plane.
        /// </summary>
        /// <param name="mesh">The mesh.</param>
        /// <param name="plane">The plane.</param>
        /// <param name="density">The density.</param>
        /// <returns>The new mesh.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static TriangularMesh3D ClipMesh(TriangularMesh3D mesh, Plane plane, ref double density) {
            // Returns null and leaves density unchanged, so the caller's value survives the call
            // as passed.
            return null;
        }

        /// <summary>
        /// Gets the triangles.
        /// </summary>
        /// <param name="llc">Load case number.</param>
        /// <returns>Index Array.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int[] GetTriangles(int llc) {
            return GetTriangleArray();
        }

        /// <summary>
        /// Gets the node thickness of the triangles.
        /// </summary>
        /// <param name="llc">The loadcase number.</param>
        /// <returns> Node thickness.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double[] GetTrianglesNodeThickness(int llc) {
            // Returns null, so it can never be matched one-to-one against triangle indices.
            return null;
        }

        /// <exclude />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsContainedInLoadCase(int llc) {
            // Always true: the plate belongs to every load case number.
            return true;
        }
        #endregion Info

        /// <summary>
        /// Gets the element normals.
        /// </summary>
        /// <param name="parent">The super element that owns this panel.</param>
        /// <param name="triangleIndices">The array of triangle indices.</param>
        /// <value>The normals.</value>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Vector3D[] GetNormals(SuperElement parent, int[] triangleIndices) {
            // Returns null whatever indices are passed, including an empty or null array.
            return null;
        }

        /// <summary>
        /// Gets the area of the surface.
        /// </summary>
        /// <param name="parent">The super element that the element is placed on.</param>
        /// <returns>The area.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetArea(SuperElement parent) {
            // Returns 0 for any parent, so a mass or pressure derived from this area is 0 as well.
            return 0;
        }

        /// <exclude />
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void SetReferences(ElementDataReference elref, SuperElementLoader temporaryData) => base.SetReferences(elref, temporaryData);

        /// <exclude />
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override int[,] GetFaceArray() {
            // Returns null instead of one of the static face tables.
            return null;
        }

        /// <exclude />
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override int[,] GetLineArray() {
            // Returns null instead of one of the static line tables.
            return null;
        }

        /// <summary>
        /// Always true, so every plate counts as higher order regardless of its node count.
        /// </summary>
        internal bool IsHigherOrder => true;

        /// <summary>
        /// Internal entry point for mesh creation from a given super element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal TriangularMesh3D CreateTriangulatedMesh(SuperElement source) {
            return new TriangularMesh3D(Points, GetTriangleArray());
        }

        /// <exclude />
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override int[] GetTriangleArray() {
            // The table of the element's node count: triangle, quad, 6-noded triangle, 8- and 9-noded quad.
            switch (Nodes.Length) {
                case 3: return TriangleShellTriangles;
                case 4: return QuadShellTriangles;
                case 6: return CurvedTriangularShellTriangles;
                case 8: return CurvedQuadShellTriangles;
                case 9: return NineNodedShellTriangles;
                default: throw new ElementModelException($"A plate of {Nodes.Length} nodes has no triangle table.");
            }
        }
    }
}
