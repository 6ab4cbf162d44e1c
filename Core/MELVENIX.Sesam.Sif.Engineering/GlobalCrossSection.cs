using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Engineering;

    /// <summary>
/// A 3D point/vector with X, Y, Z components
    /// </summary>
    public struct Point3D
    {
        public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }

        public Point3D(double x, double y, double z)
        {
            X = x; Y = y; Z = z;
        }

        /// <summary>
        /// Computes Euclidean distance to another point
        /// </summary>
        public double DistanceTo(Point3D other)
        {
            // Differences are taken in global units, so the distance has the same unit as the
            // coordinates.
            double dx = X - other.X;
            double dy = Y - other.Y;
            double dz = Z - other.Z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }

    /// <summary>
    /// 2D point in the local (Y, Z) plane
    /// </summary>
    public struct Point2D
    {
        public double Y { get; set; }
        public double Z { get; set; }

        public Point2D(double y, double z) { Y = y; Z = z; }
    }

    /// <summary>
    /// 4x4 homogeneous transformation matrix (column-major, right-handed)
    /// Maps local coordinates to global: p_global = T * p_local
    /// </summary>
    public class TransformationMatrix4x4
    {
        // Column-major storage: [col*4 + row]
        public double[] Elements { get; }

        public TransformationMatrix4x4()
        {
            // This builds the identity transform, with ones on the diagonal at flat positions 0,
            // 5, 10 and 15 in column-major order.
            Elements = new double[16];
            Elements[0] = 1.0;       // (0,0)
            Elements[5] = 1.0;       // (1,1)
            Elements[10] = 1.0;      // (2,2)
            Elements[15] = 1.0;      // (3,3)
        }

    public TransformationMatrix4x4(double[] elements)
    {
        if (elements == null || elements.Length != 16)
            throw new ArgumentException("Transformation matrix requires exactly 16 elements.", nameof(elements));
        // The array is copied, so later changes to the caller's array do not alter this matrix.
        Elements = (double[])elements.Clone();
    }

        /// <summary>
        /// Get element at (row, col) using column-major indexing
        /// </summary>
        public double this[int row, int col]
        {
            // Column-major: row r of column c is at c*4+r, so the translation column 3 occupies
            // positions 12 to 14.
            get => Elements[col * 4 + row];
            set => Elements[col * 4 + row] = value;
        }

        /// <summary>
        /// Extract the origin (translation part) of this transformation
        /// </summary>
        public Point3D Origin => new Point3D(this[0, 3], this[1, 3], this[2, 3]);
    }

    /// <summary>
    /// 3x3 rotation/direction matrix (column-major)
    /// </summary>
    public class TransformationMatrix3x3
    {
        public double[] Elements { get; }

        public TransformationMatrix3x3()
        {
            // This builds the 3x3 identity, with ones at flat positions 0, 4 and 8.
            Elements = new double[9];
            Elements[0] = 1.0;   // (0,0)
            Elements[4] = 1.0;   // (1,1)
            Elements[8] = 1.0;   // (2,2)
        }

    public TransformationMatrix3x3(double[] elements)
    {
        if (elements == null || elements.Length != 9)
            throw new ArgumentException("3x3 matrix requires exactly 9 elements.", nameof(elements));
        // The array is copied so the matrix does not share storage with the caller.
        Elements = (double[])elements.Clone();
    }

        /// <summary>
        /// Get element at (row, col) using column-major indexing
        /// </summary>
        public double this[int row, int col]
        {
            // Column-major: row r of column c is at c*3+r.
            get => Elements[col * 3 + row];
            set => Elements[col * 3 + row] = value;
        }
    }

    /// <summary>
    /// Plane equation Ax + By + Cz + D = 0
    /// </summary>
    public struct PlaneEquation
    {
        public double A { get; set; }
        public double B { get; set; }
        public double C { get; set; }
        public double D { get; set; }

        /// <summary>
        /// Get the plane normal as a unit vector
        /// </summary>
        public Point3D Normal
        {
            get
            {
                // For a degenerate plane with A=B=C=0 the coefficients come back unnormalised as a
                // zero vector, which avoids a division by zero.
                double len = Math.Sqrt(A * A + B * B + C * C);
                // For example, A=3, B=4, C=0 gives len 5 and a normal of (0.6, 0.8, 0).
                return len > 0 ? new Point3D(A / len, B / len, C / len) : new Point3D(A, B, C);
            }
        }
    }

    /// <summary>
    /// Represents a 0D geometry: a studied finite element (e.g., MASS) intersecting the section plane.
    /// The element provides mass and centre of gravity but no stiffness.
    /// </summary>
    public class PointGeometry
    {
        /// <summary>
        /// 3D position of the intersection point
        /// </summary>
        public Point3D Position { get; set; }

        /// <summary>
        /// Local transformation matrix for the point
        /// </summary>
        public TransformationMatrix3x3 LocalTransformation { get; set; } = null!;

        /// <summary>
        /// Cross-sectional area at the intersection
        /// </summary>
        public double CrossSectionArea { get; set; }

        /// <summary>
        /// Warping value (typically 0 for point elements)
        /// </summary>
        public double WarpingValue { get; set; }

        /// <summary>
        /// Hierarchy reference to the parent element
        /// </summary>
        public int HierarchyReference { get; set; }

        /// <summary>
        /// Internal element number
        /// </summary>
        public int InternalElementNumber { get; set; }
    }

    /// <summary>
    /// Represents a 1D geometry: a studied finite element (e.g., a beam or rod) intersecting the section plane.
    /// The element provides mass and stiffness.
    /// </summary>
    public class CurveGeometry
    {
        /// <summary>
        /// 3D coordinates of the intersection cutting contour start point
        /// </summary>
        public Point3D StartPoint { get; set; }

        /// <summary>
        /// 3D coordinates of the intersection cutting contour end point
        /// </summary>
        public Point3D EndPoint { get; set; }

        /// <summary>
        /// Thickness at the start of the contour segment
        /// </summary>
        public double ThicknessAtStart { get; set; }

        /// <summary>
        /// Thickness at the end of the contour segment
        /// </summary>
        public double ThicknessAtEnd { get; set; }

        /// <summary>
        /// Local transformation matrix for the curve
        /// </summary>
        public TransformationMatrix3x3 LocalTransformation { get; set; } = null!;

        /// <summary>
        /// Warping value at the start node
        /// </summary>
        public double WarpingAtStart { get; set; }

        /// <summary>
        /// Warping value at the end node
        /// </summary>
        public double WarpingAtEnd { get; set; }

        /// <summary>
        /// Average thickness
        /// </summary>
        public double AverageThickness => (ThicknessAtStart + ThicknessAtEnd) / 2.0;

        /// <summary>
        /// Physical length of the curve segment
        /// </summary>
        public double Length => StartPoint.DistanceTo(EndPoint);

        /// <summary>
        /// Hierarchy reference to the parent element
        /// </summary>
        public int HierarchyReference { get; set; }

        /// <summary>
        /// Internal element number
        /// </summary>
        public int InternalElementNumber { get; set; }
    }

    /// <summary>
    /// 2D node in the section plane's local coordinate system
    /// </summary>
    public class TopologyNode
    {
        public double Y { get; set; }
        public double Z { get; set; }
        public double WarpingValue { get; set; }

        /// <summary>
        /// Section index (which CurveGeometry this node belongs to)
        /// </summary>
        public int SectionIndex { get; set; }
    }

    /// <summary>
    /// 1D truss element in the plane topology (section Cartesian grid)
    /// </summary>
    public class TopologyElement
    {
        /// <summary>
        /// Index into the nodes array for the first node
        /// </summary>
        public int Node1Index { get; set; }

        /// <summary>
        /// Index into the nodes array for the second node
        /// </summary>
        public int Node2Index { get; set; }

        /// <summary>
        /// Average thickness of this truss element
        /// </summary>
        public double Thickness { get; set; }

        /// <summary>
        /// The CurveGeometry this element belongs to
        /// </summary>
        public int SectionIndex { get; set; }
    }

    /// <summary>
    /// Complete 2D Cartesian grid defining the plane topology of a Global Cross-Section.
    /// This is the geometry handed off to a 2D FE solver for computing section properties.
    /// </summary>
    public class SectionTopology
    {
        /// <summary>
        /// 2D nodes in the section plane's local coordinate system
        /// </summary>
        public List<TopologyNode> Nodes { get; set; }

        /// <summary>
        /// 1D truss elements connecting the nodes
        /// </summary>
        public List<TopologyElement> Elements { get; set; }

        /// <summary>
        /// Number of connected polygon components in the topology
        /// </summary>
        public int ConnectedComponentCount { get; set; }

        /// <summary>
        /// Node merging tolerance used during topology conversion (in metres).
        /// Nodes closer than this distance are considered the same geometric
        /// point and are merged into a single node.
        /// A value of 0 means no explicit tolerance has been set.
        /// </summary>
        public double NodeMergingTolerance { get; set; }

        public SectionTopology()
        {
            // The lists start empty rather than null, so callers can add to them without a check.
            Nodes = new List<TopologyNode>();
            Elements = new List<TopologyElement>();
        }
    }

    /// <summary>
    /// Computed cross-section properties from 2D FE analysis
    /// </summary>
    public class SectionProperties
    {
        /// <summary>
        /// Total cross-sectional area [m²]
        /// </summary>
        public double Area { get; set; }

        /// <summary>
        /// Second moment of area about the principal Z-axis [m⁴]
        /// </summary>
        public double MomentOfInertiaZ { get; set; }

        /// <summary>
        /// Second moment of area about the principal Y-axis [m⁴]
        /// </summary>
        public double MomentOfInertiaY { get; set; }

        /// <summary>
        /// Product of inertia Iyz [m⁴] (zero for symmetric sections)
        /// </summary>
        public double ProductOfInertiaYZ { get; set; }

        /// <summary>
        /// Torsion constant J [m⁴] (Saint-Venant)
        /// </summary>
        public double TorsionConstant { get; set; }

        /// <summary>
        /// Warping constant Cw [m⁶]
        /// </summary>
        public double WarpingStiffness { get; set; }

        /// <summary>
        /// Axial stiffness EA [N] (elastic modulus × area)
        /// </summary>
        public double AxialStiffness { get; set; }

        /// <summary>
        /// Substructure coupling Beta Y [L/E/A].
        /// </summary>
        public double BetaY { get; set; } = 0.0;

        /// <summary>
        /// Substructure coupling Beta Z [L/E/A].
        /// </summary>
        public double BetaZ { get; set; } = 0.0;

        /// <summary>
        /// Number of connected components detected
        /// </summary>
        public int ConnectedComponentCount { get; set; }
    }

    /// <summary>
    /// Global Cross-Section (GCS) — core data structure for structural idealization.
    /// Represents the 2D cutting contour obtained by intersecting a 3D ship structure
    /// model with a cutting plane perpendicular to a local coordinate axis.
    /// </summary>
    public class GlobalCrossSection
    {
        /// <summary>
        /// Name / tag of this cross-section
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Plane equation: Ax + By + Cz + D = 0
        /// </summary>
        public PlaneEquation PlaneEquation { get; set; }

        /// <summary>
        /// 4x4 transformation matrix relating section local coordinates to global coordinates
        /// </summary>
        public TransformationMatrix4x4 TransformationMatrix { get; set; }

        /// <summary>
        /// Shear centre of the section
        /// </summary>
        public Point3D ShearCentre { get; set; }

        /// <summary>
        /// Whether the shear centre has been explicitly assigned
        /// </summary>
        public bool IsShearCentreAssigned { get; set; }

        /// <summary>
        /// Centroid of the section
        /// </summary>
        public Point3D Centroid { get; set; }

        /// <summary>
        /// List of 0D intersection geometries (from studied MASS elements)
        /// </summary>
        public List<PointGeometry> PointGeometries { get; set; }

        /// <summary>
        /// List of 1D intersection geometries (from studied beam/rod elements)
        /// </summary>
        public List<CurveGeometry> CurveGeometries { get; set; }

        /// <summary>
        /// Converted plane topology Cartesian grid
        /// </summary>
        public SectionTopology Topology { get; set; }

        /// <summary>
        /// Computed cross-section properties
        /// </summary>
        public SectionProperties Properties { get; set; }

        /// <summary>
        /// Characteristic diameter of the section [m], used for computational
        /// tolerances. Zero if not yet computed.
        /// </summary>
        public double CharacteristicDiameter { get; set; }

        /// <summary>
        /// Geometric centre of the actual intersection contour, without mass weighting.
        /// If the structural model has different density layers,
        /// Centroid differs from GeometricCentre.
        /// </summary>
        public Point3D GeometricCentre { get; set; }

        public GlobalCrossSection()
        {
            // Every member starts non-null, so ToString and the count properties work on a freshly
            // built section.
            Name = string.Empty;
            TransformationMatrix = new TransformationMatrix4x4();
            PointGeometries = new List<PointGeometry>();
            CurveGeometries = new List<CurveGeometry>();
            Topology = new SectionTopology();
            Properties = new SectionProperties();
        }

        public GlobalCrossSection(string name) : this()
        {
            // A null name is stored as empty, so Name is never null.
            Name = name ?? string.Empty;
        }

        /// <summary>
        /// Represents total number of FE entities that intersect the cutting plane
        /// </summary>
        public int TotalIntersectionCount => PointGeometries.Count + CurveGeometries.Count;

        /// <summary>
        /// Returns true if the GCS has any 1D geometry (which must be converted to a topology grid)
        /// </summary>
        public bool HasCurveIntersections => CurveGeometries.Count > 0;

        /// <summary>
        /// Returns a human-readable summary string
        /// </summary>
        public override string ToString()
        {
            // Area and the shear centre are printed even when they were never computed or
            // assigned, in which case they show as zeros.
            return $"GCS '{Name}': {PointGeometries.Count} points, {CurveGeometries.Count} curves, " +
                   $"Area={Properties.Area:G6}, ShearCentre=({ShearCentre.X:G4},{ShearCentre.Y:G4},{ShearCentre.Z:G4})";
        }
    }
