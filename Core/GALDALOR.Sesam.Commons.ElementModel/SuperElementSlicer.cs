using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons.Geometry.Evaluation;
using QuantityTypes;
using GALDALOR.Belvara.Commons.ElementModel;

namespace GALDALOR.Sesam.Commons.ElementModel {
  /// <summary>
  /// Slices a <see cref="SuperElement"/> along a set of cutting planes, producing one
  /// resulting <see cref="SuperElement"/> per convex region defined by the planes.
  /// Each plate is independently processed and may be subdivided depending on its
  /// spatial relationship with the planes.
  /// </summary>
  public static class SuperElementSlicer {
    /// <summary>
    /// Internal context that holds all mutable state during slicing.
    /// Encapsulates source model, region builders, and warning deduplication.
    /// </summary>
    private sealed class SlicingContext {
      private readonly SuperElement m_source;
      private readonly IReadOnlyList<Plane> m_cuttingPlanes;
      private readonly Dictionary<RegionSignature, RegionBuilder> m_regionBuilders;
      /// <summary>
      /// Shared by the higher-order and unsupported-type warnings, so each element type is reported
      /// at most once per run, whichever warning comes first.
      /// </summary>
      private readonly HashSet<ElementType> m_warnedTypes;

      /// <summary>The source super element being sliced.</summary>
      public SuperElement Source { [MethodImpl(MethodImplOptions.NoInlining)] get { return m_source; } }

      /// <summary>The cutting planes used to partition the model.</summary>
      public IReadOnlyList<Plane> CuttingPlanes { [MethodImpl(MethodImplOptions.NoInlining)] get { return m_cuttingPlanes; } }

      /// <summary>Region builders keyed by their side-of-plane signature.</summary>
      public Dictionary<RegionSignature, RegionBuilder> RegionBuilders { [MethodImpl(MethodImplOptions.NoInlining)] get { return m_regionBuilders; } }

      /// <summary>Tracks which unsupported element types have already been warned about.</summary>
      public HashSet<ElementType> WarnedTypes { [MethodImpl(MethodImplOptions.NoInlining)] get { return m_warnedTypes; } }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public SlicingContext(SuperElement source, IReadOnlyList<Plane> cuttingPlanes) {
        m_source = source;
        m_cuttingPlanes = cuttingPlanes;
        m_regionBuilders = new Dictionary<RegionSignature, RegionBuilder>();
        m_warnedTypes = new HashSet<ElementType>();
      }
    }

    /// <summary>
    /// Represents a triangle with a thickness value at each vertex.
    /// </summary>
    private readonly struct TriangleData {
      private readonly Point3D m_P0;
      private readonly Point3D m_P1;
      private readonly Point3D m_P2;
      private readonly double m_Th0;
      private readonly double m_Th1;
      private readonly double m_Th2;

      /// <summary>First vertex point.</summary>
      public Point3D P0 { [MethodImpl(MethodImplOptions.NoInlining)] get { return m_P0; } }

      /// <summary>Second vertex point.</summary>
      public Point3D P1 { [MethodImpl(MethodImplOptions.NoInlining)] get { return m_P1; } }

      /// <summary>Third vertex point.</summary>
      public Point3D P2 { [MethodImpl(MethodImplOptions.NoInlining)] get { return m_P2; } }

      /// <summary>Thickness at vertex 0.</summary>
      public double Th0 { [MethodImpl(MethodImplOptions.NoInlining)] get { return m_Th0; } }

      /// <summary>Thickness at vertex 1.</summary>
      public double Th1 { [MethodImpl(MethodImplOptions.NoInlining)] get { return m_Th1; } }

      /// <summary>Thickness at vertex 2.</summary>
      public double Th2 { [MethodImpl(MethodImplOptions.NoInlining)] get { return m_Th2; } }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public TriangleData(Point3D p0, Point3D p1, Point3D p2, double th0, double th1, double th2) {
        m_P0 = p0;
        m_P1 = p1;
        m_P2 = p2;
        m_Th0 = th0;
        m_Th1 = th1;
        m_Th2 = th2;
      }
    }

    /// <summary>
    /// Identifies a convex region in the model by which side (positive/negative) of each plane it lies on.
    /// </summary>
    private readonly struct RegionSignature : IEquatable<RegionSignature> {
      /// <summary>
      /// Entry p holds whether the region lies on the non-negative side of plane p. Two signatures
      /// are equal only when their lengths match and every entry agrees.
      /// </summary>
      private readonly bool[] m_Sides;

      [MethodImpl(MethodImplOptions.NoInlining)]
      public RegionSignature(bool[] sides) {
        m_Sides = sides;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public bool Equals(RegionSignature other) {
        if (m_Sides.Length != other.m_Sides.Length) {
          return false;
        }

        for (int i = 0; i < m_Sides.Length; i++) {
          if (m_Sides[i] != other.m_Sides[i]) {
            return false;
          }
        }

        return true;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public override bool Equals(object? obj) {
        return obj is RegionSignature other && Equals(other);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public override int GetHashCode() {
        // Folds the flags in order, so signatures with the same flags in a different order hash
        // differently. Example: [true, false] gives (17*31+1)*31+0 = 16368.
        int hash = 17;
        foreach (bool side in m_Sides) {
          hash = (hash * 31) + (side ? 1 : 0);
        }

        return hash;
      }
    }

    /// <summary>
    /// Accumulates elements, materials, thicknesses, and load data for a single convex region.
    /// Re-uses nodes by position so cutting intersection points are shared between elements.
    /// </summary>
    private class RegionBuilder {
      private readonly List<Point3D> m_NodeCoordinates;
      private readonly List<int> m_ExternalNodeNumbers;
      private readonly List<Element> m_Elements;
      private readonly HashSet<Material> m_Materials;
      private readonly HashSet<double> m_ThicknessValues;
      /// <summary>
      /// Used as a set of load case numbers; the bool value is always true.
      /// </summary>
      private readonly Dictionary<int, bool> m_LoadCaseNumbers;

      // Spatial hash grid for node lookup: quantized XYZ → list of node indices
      private readonly Dictionary<long, List<int>> m_NodeGrid;

      /// <summary>
      /// External numbers start at 1 and grow by one per new node, so they also give insertion
      /// order.
      /// </summary>
      private int m_NextExternalNodeNumber;

      /// <summary>Number of elements accumulated so far.</summary>
      public int ElementCount { [MethodImpl(MethodImplOptions.NoInlining)] get { return m_Elements.Count; } }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public RegionBuilder() {
        m_NodeCoordinates = new List<Point3D>();
        m_ExternalNodeNumbers = new List<int>();
        m_Elements = new List<Element>();
        m_Materials = new HashSet<Material>();
        m_ThicknessValues = new HashSet<double>();
        m_LoadCaseNumbers = new Dictionary<int, bool>();
        m_NodeGrid = new Dictionary<long, List<int>>();
        m_NextExternalNodeNumber = 1;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public void AddPlateAsIs(SuperElement source, Plate plate) {
        // Plates without a material are dropped, which keeps the null-forgiving material access in
        // Build valid.
        if (plate.Material == null) {
          return;
        }

        Point3D[] sourcePositions = source.GetNodePositions(plate.Nodes);
        int[] externalNumbers = new int[plate.Nodes.Length];
        for (int i = 0; i < plate.Nodes.Length; i++) {
          externalNumbers[i] = GetOrAddNode(sourcePositions[i]);
        }

        // A null array is replaced with all-false flags, one per node, before the plate is
        // rebuilt.
        bool[] separateSideMidpoints = plate.SeparateSideMidpoints;
        if (separateSideMidpoints == null) {
          separateSideMidpoints = new bool[plate.Nodes.Length];
        }

        var newPlate = new Plate(
          plate.TypeNumber,
          plate.Material,
          externalNumbers,
          separateSideMidpoints,
          plate.Thicknesses);

        CopyHydroPressure(plate.PositiveHydroPressureOnLLC, newPlate);
        TrackMaterialAndThicknesses(plate.Material, plate.Thicknesses);
        m_Elements.Add(newPlate);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public void AddTrianglePlate(TriangleData triangle, Material material,
        Dictionary<int, bool> positiveHydroPressure) {
        // Collinear slivers left by splitting are dropped before any node is created, so they
        // never add unused nodes.
        if (IsDegenerate(triangle.P0, triangle.P1, triangle.P2)) {
          return;
        }

        int n0 = GetOrAddNode(triangle.P0);
        int n1 = GetOrAddNode(triangle.P1);
        int n2 = GetOrAddNode(triangle.P2);

        // Split triangles get type number 0 and no side midpoints, because only corner positions
        // survive the split.
        bool[] separateSideMidpoints = [false, false, false];
        Thickness[] thicknesses = CreateThicknessArray(triangle.Th0, triangle.Th1, triangle.Th2);

        var newPlate = new Plate(
          0,
          material,
          [n0, n1, n2],
          separateSideMidpoints,
          thicknesses);
        CopyHydroPressure(positiveHydroPressure, newPlate);

        TrackMaterialAndThicknesses(material, thicknesses);
        m_Elements.Add(newPlate);
      }

      /// <summary>Returns true if the three points are collinear (zero-area triangle).</summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      private static bool IsDegenerate(Point3D p0, Point3D p1, Point3D p2) {
        double ux = p1.X - p0.X;
        double uy = p1.Y - p0.Y;
        double uz = p1.Z - p0.Z;
        double vx = p2.X - p0.X;
        double vy = p2.Y - p0.Y;
        double vz = p2.Z - p0.Z;
        double cx = (uy * vz) - (uz * vy);
        double cy = (uz * vx) - (ux * vz);
        double cz = (ux * vy) - (uy * vx);
        double cross = Math.Sqrt((cx * cx) + (cy * cy) + (cz * cz));
        // Tests the length of the cross product, which is twice the triangle area, so the limit is
        // an area of 5e-11 in model units.
        if (Math.Abs(cross) >= 1e-10) {
          return false;
        }

        Trace.TraceInformation("[SuperElementSlicer] Skipping degenerate triangle element: " +
          $"P0=({p0.X:F3},{p0.Y:F3},{p0.Z:F3}) P1=({p1.X:F3},{p1.Y:F3},{p1.Z:F3}) P2=({p2.X:F3},{p2.Y:F3},{p2.Z:F3})");
        return true;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private static Thickness[] CreateThicknessArray(double th0, double th1, double th2) {
        Thickness[] thicknesses = new Thickness[3];
        // Divides by 1000 and rounds to 6 decimals, then tags the result as metres. Example: 12.5
        // becomes 0.0125 m.
        thicknesses[0] = new Thickness(Math.Round(th0 / 1000.0, 6), 0.0, LengthUnit.Meter);
        thicknesses[1] = new Thickness(Math.Round(th1 / 1000.0, 6), 0.0, LengthUnit.Meter);
        thicknesses[2] = new Thickness(Math.Round(th2 / 1000.0, 6), 0.0, LengthUnit.Meter);
        return thicknesses;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void CopyHydroPressure(Dictionary<int, bool> source, Plate target) {
        foreach (KeyValuePair<int, bool> kvp in source) {
          target.SetHydroPressureOnLLC(kvp.Key, kvp.Value);
          // Any load case seen on a plate in this region is recorded, so the built model lists it.
          m_LoadCaseNumbers[kvp.Key] = true;
        }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void TrackMaterialAndThicknesses(Material material, Thickness[] thicknesses) {
        // Sets drop duplicate materials and thickness values. Thickness values are compared as
        // exact doubles.
        _ = m_Materials.Add(material);
        foreach (Thickness thickness in thicknesses) {
          _ = m_ThicknessValues.Add(thickness.Value);
        }
      }

      /// <summary>Builds a complete <see cref="SuperElement"/> from the accumulated data.</summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public SuperElement Build(int superElementTypeNumber, SuperElement? source = null) {
        // Compact node numbering: keep only nodes referenced by elements,
        // renumber them 1..N, and remap element node references.
        var usedNodes = new HashSet<int>();
        foreach (Element el in m_Elements) {
          foreach (int nodeNumber in el.Nodes) {
            _ = usedNodes.Add(nodeNumber);
          }
        }

        // Keep only the nodes referenced by elements.
        // Sort by external number for deterministic output ordering.
        var compacted = new List<(Point3D position, int externalNumber)>();
        for (int i = 0; i < m_ExternalNodeNumbers.Count; i++) {
          if (usedNodes.Contains(m_ExternalNodeNumbers[i])) {
            compacted.Add((m_NodeCoordinates[i], m_ExternalNodeNumbers[i]));
          }
        }

        // Sorting by creation number keeps output order stable no matter how the dictionaries
        // enumerate.
        compacted.Sort((a, b) => a.externalNumber.CompareTo(b.externalNumber));

        // Build old→new mapping
        var mapping = new Dictionary<int, int>(compacted.Count);
        var newPositions = new Point3D[compacted.Count];
        for (int i = 0; i < compacted.Count; i++) {
          // Example: if nodes 1, 4 and 7 are used, they become 1, 2 and 3.
          mapping[compacted[i].externalNumber] = i + 1; // 1-based per SeSAM convention
          newPositions[i] = compacted[i].position;
        }

        // Remap element nodes to new numbering
        var remappedElements = new List<Element>();
        foreach (Element el in m_Elements) {
          if (el is Plate remappedPlate) {
            int[] oldToNew = new int[remappedPlate.Nodes.Length];
            for (int i = 0; i < remappedPlate.Nodes.Length; i++) {
              // Every plate node is in the mapping because usedNodes was built from these same
              // elements.
              oldToNew[i] = mapping[remappedPlate.Nodes[i]];
            }

            bool[] separateSideMidpoints = remappedPlate.SeparateSideMidpoints;
            if (separateSideMidpoints == null) {
              separateSideMidpoints = new bool[remappedPlate.Nodes.Length];
            }

            var newPlate = new Plate(
              remappedPlate.TypeNumber,
              remappedPlate.Material!,
              oldToNew,
              separateSideMidpoints,
              remappedPlate.Thicknesses);
            CopyHydroPressure(remappedPlate.PositiveHydroPressureOnLLC, newPlate);
            remappedElements.Add(newPlate);
          }
          else {
            // Non-plate elements keep their original node numbers. Only plates are added by this
            // builder, so this branch is not taken for them.
            remappedElements.Add(el);
          }
        }

        int[] newNodeNumbers = new int[compacted.Count];
        for (int i = 0; i < newNodeNumbers.Length; i++) {
          newNodeNumbers[i] = i + 1;
        }

        IEnumerable<Material> materialsOnElements = m_Materials.ToList();
        IEnumerable<double> thicknessValues = m_ThicknessValues.ToList();
        int[] loadCaseNumbers = m_LoadCaseNumbers.Keys.ToArray();

        // With a source, its type number, name and model size carry over. Without one, the model
        // size is a default from OrderedModelSize.Create.
        SuperElement result = source != null
          ? new SuperElement(
            source.TypeNumber,
            source.Name,
            superElementTypeNumber,
            SuperElement.GetSesamVersion(1),
            source.ModelSize,
            [.. newPositions],
            newNodeNumbers,
            remappedElements,
            loadCaseNumbers,
            materialsOnElements,
            thicknessValues)
          : new SuperElement(
            superElementTypeNumber,
            SuperElement.GetSesamVersion(1),
            OrderedModelSize.Create(),
            [.. newPositions],
            newNodeNumbers,
            remappedElements,
            loadCaseNumbers,
            materialsOnElements,
            thicknessValues);

        return result;
      }

      /// <summary>
      /// Returns the external node number for the given position, creating a new node if needed.
      /// Uses a spatial hash grid (10mm cells) for O(1) average lookup.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      private int GetOrAddNode(Point3D position, int preferredExternalNumber = -1) {
        long key = GetSpatialKey(position);
        if (m_NodeGrid.TryGetValue(key, out List<int>? bucket)) {
          foreach (int index in bucket) {
            if (ArePointsEqual(m_NodeCoordinates[index], position)) {
              return m_ExternalNodeNumbers[index];
            }
          }
        }

        // Callers in this file never pass a preferred number, so numbers always come from the
        // counter.
        int externalNumber = preferredExternalNumber > 0
          ? preferredExternalNumber
          : m_NextExternalNodeNumber;

        if (preferredExternalNumber <= 0) {
          m_NextExternalNodeNumber++;
        }

        int newIndex = m_NodeCoordinates.Count;
        m_NodeCoordinates.Add(position);
        m_ExternalNodeNumbers.Add(externalNumber);

        // The grid gets a new bucket the first time a cell is used.
        if (!m_NodeGrid.TryGetValue(key, out List<int>? newBucket)) {
          newBucket = [];
          m_NodeGrid[key] = newBucket;
        }

        newBucket.Add(newIndex);
        return externalNumber;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private static bool ArePointsEqual(Point3D a, Point3D b) {
        // Absolute tolerance of 1e-10 per axis. Positions created by cutting share a node only
        // when they match this closely.
        return Math.Abs(a.X - b.X) < 1e-10
          && Math.Abs(a.Y - b.Y) < 1e-10
          && Math.Abs(a.Z - b.Z) < 1e-10;
      }

      /// <summary>Computes a spatial hash key by quantizing each coordinate to a 10mm grid.</summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      private static long GetSpatialKey(Point3D p) {
        const double gridSize = 0.01; // 10mm cells
        long qx = (long)Math.Floor(p.X / gridSize);
        long qy = (long)Math.Floor(p.Y / gridSize);
        long qz = (long)Math.Floor(p.Z / gridSize);
        // XOR of primes spreads the cells across keys. Different cells can share a key, so the
        // per-bucket equality test is still required.
        return (qx * 73856093L) ^ (qy * 19349663L) ^ (qz * 83492791L);
      }
    }

    // ── Public API ──

    /// <summary>
    /// Slices a <see cref="SuperElement"/> along the supplied <paramref name="cuttingPlanes"/>,
    /// returning one result <see cref="SuperElement"/> per convex region.
    /// Each plate is individually subdivided based on whether it straddles zero, one, or all planes.
    /// </summary>
    /// <param name="source">The super element to slice.</param>
    /// <param name="cuttingPlanes">The cutting planes defining the regions.</param>
    /// <param name="startTypeNumber">
    /// The type number assigned to the first result. Subsequent results get consecutive numbers.
    /// </param>
    /// <returns>One <see cref="SuperElement"/> per non-empty region.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<SuperElement> Slice(SuperElement source, IReadOnlyList<Plane> cuttingPlanes,
      int startTypeNumber = 1) {
      // Every plate is placed first, then all regions are built, because a region is only complete
      // once every plate has been processed.
      SlicingContext context = CollectRegionBuilders(source, cuttingPlanes);
      return BuildSliceResults(context, startTypeNumber);
    }

    /// <summary>
    /// Slices a <see cref="SuperElement"/> along the supplied planes and returns the intersection
    /// sub-model — i.e., the single convex region on the positive side of all planes.
    /// </summary>
    /// <param name="source">The super element to slice.</param>
    /// <param name="cuttingPlanes">The cutting planes defining the intersection region.</param>
    /// <param name="typeNumber">The type number to assign to the result.</param>
    /// <returns>The intersection sub-model as a new <see cref="SuperElement"/>.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static SuperElement SliceToIntersection(SuperElement source, IReadOnlyList<Plane> cuttingPlanes,
      int typeNumber = 1) {
      var context = new SlicingContext(source, cuttingPlanes);

      foreach (Element element in source.Elements) {
        // Plates without a material, or with fewer than three node positions, are skipped here and
        // never reach a region.
        if (element is not Plate plate || plate.Material == null) {
          continue;
        }

        Point3D[] positions = source.GetNodePositions(plate.Nodes);
        if (positions.Length < 3) {
          continue;
        }

        ProcessPlate(plate, context);
      }

      // Looks up the region whose signature is true for every plane. Any plate placed there, whole
      // or split, counts.
      var intersectionSig = new RegionSignature(Enumerable.Repeat(true, cuttingPlanes.Count).ToArray());
      if (!context.RegionBuilders.TryGetValue(intersectionSig, out RegionBuilder? builder)) {
        string planeLimits = string.Join(" ∩ ", cuttingPlanes.Select(p =>
          $"({p.Origin.X:F3},{p.Origin.Y:F3},{p.Origin.Z:F3}) [{p.Normal.X:F3},{p.Normal.Y:F3},{p.Normal.Z:F3}]"));
        // Reached when no plate was placed on the non-negative side of all planes.
        throw new InvalidOperationException(
          $"Cut planes do not intersect within model bounds. All planes: {planeLimits}.");
      }

      return builder.Build(typeNumber, source);
    }

    /// <summary>
    /// Chooses the appropriate processing strategy for a single plate based on how many
    /// cutting planes its vertices are split across.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void ProcessPlate(Plate plate, SlicingContext context) {
      Point3D[] vertexPositions = context.Source.GetNodePositions(plate.Nodes);

      bool[][] vertexSignatures = ComputeVertexSignatures(vertexPositions, context.CuttingPlanes);

      // A plate whose vertices all share one signature goes in whole, with its original node
      // layout and type, to that region.
      if (AllVerticesOnSameSide(vertexSignatures)) {
        RegionBuilder builder = GetOrCreateBuilder(context.RegionBuilders, new RegionSignature(vertexSignatures[0]));
        builder.AddPlateAsIs(context.Source, plate);
        return;
      }

      SplitPlateByPlanes(plate, context);
    }

    /// <summary>
    /// Computes the signed side-of-plane flags for each vertex in a plate.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool[][] ComputeVertexSignatures(Point3D[] points, IReadOnlyList<Plane> cuttingPlanes) {
      var signatures = new bool[points.Length][];
      for (int i = 0; i < points.Length; i++) {
        signatures[i] = new bool[cuttingPlanes.Count];
        for (int p = 0; p < cuttingPlanes.Count; p++) {
          // A vertex lying on a plane, at distance 0, counts as the positive side.
          signatures[i][p] = cuttingPlanes[p].GetSignedDistanceToPoint(points[i]) >= 0;
        }
      }

      return signatures;
    }

    /// <summary>
    /// Returns true if all vertices of a plate have identical signatures (no split needed).
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool AllVerticesOnSameSide(bool[][] vertexSignatures) {
      for (int i = 1; i < vertexSignatures.Length; i++) {
        // Plates with zero or one vertex, or an empty plane list, count as not straddling.
        for (int p = 0; p < vertexSignatures[0].Length; p++) {
          if (vertexSignatures[0][p] != vertexSignatures[i][p]) {
            return false;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Splits a plate that straddles one or more cutting planes by computing the intersection
    /// polygons with each plane and assigning the resulting sub-plates to the correct regions.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void SplitPlateByPlanes(Plate plate, SlicingContext context) {
      WarnIfHigherOrder(plate, context.WarnedTypes);

      // The plate is triangulated before splitting, so its pieces come out as 3-node plates, not
      // copies of the original.
      TriangularMesh3D mesh = TriangularMesh3D.Create(plate);

      if (!IsMeshUsable(mesh)) {
        WarnUnsupportedAndSkip(plate, context.WarnedTypes);
        return;
      }

      List<(TriangularMesh3D SubMesh, bool[] Sides)> meshesWithSides = SplitMeshAcrossPlanes(mesh, context.CuttingPlanes);
      AssignSubMeshesToRegions(meshesWithSides, plate, context);
    }

    /// <summary>
    /// Warns about higher-order element types that need corner-only treatment.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void WarnIfHigherOrder(Plate plate, HashSet<ElementType> warnedTypes) {
      // Type numbers 1 and 2 are not warned about.
      if (plate.TypeNumber is 1 or 2 || warnedTypes.Contains(plate.Type)) {
        return;
      }

      _ = warnedTypes.Add(plate.Type);
      Trace.TraceWarning($"[SuperElementSlicer] Higher-order element type {plate.Type} " +
                 $"(type={plate.TypeNumber}) will be split using corner nodes only.");
    }

    /// <summary>
    /// Warns once per element type about unsupported element types.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void WarnUnsupportedAndSkip(Plate plate, HashSet<ElementType> warnedTypes) {
      if (!warnedTypes.Contains(plate.Type)) {
        _ = warnedTypes.Add(plate.Type);
        Trace.TraceWarning($"[SuperElementSlicer] Skipping unsupported element type {plate.Type} (type={plate.TypeNumber}).");
      }
    }

    /// <summary>
    /// Determines whether the triangulation of a plate's mesh has a non-trivial geometric
    /// representation, indicating whether it can be safely split by cutting planes.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsMeshUsable(TriangularMesh3D mesh) {
      Point3D[] pts = mesh.Nodes;
      int[] idxs = mesh.VertexIndices;

      return idxs.Length >= 3 && pts.Length >= 3;
    }

    /// <summary>
    /// Splits a triangular mesh by each cutting plane, producing discrete sub-meshes
    /// that do not straddle any plane and are fully contained within one convex region.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static List<(TriangularMesh3D SubMesh, bool[] Sides)> SplitMeshAcrossPlanes(TriangularMesh3D mesh,
      IReadOnlyList<Plane> cuttingPlanes) {
      // Starts with an empty side list. Each plane adds one flag, so the final signatures have one
      // entry per plane, in plane order.
      var currentMeshesWithSides = new List<(TriangularMesh3D SubMesh, bool[] Sides)> {
        (mesh, [])
      };

      foreach (Plane plane in cuttingPlanes) {
        currentMeshesWithSides = SplitByOnePlane(currentMeshesWithSides, plane);
      }

      return currentMeshesWithSides;
    }

    /// <summary>
    /// Splits each entry in <paramref name="meshesWithSides"/> by one plane, accumulating
    /// all triangles that lie entirely within the positive or negative half-space.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static List<(TriangularMesh3D SubMesh, bool[] Sides)> SplitByOnePlane(
      List<(TriangularMesh3D SubMesh, bool[] Sides)> meshesWithSides, Plane plane) {
      var result = new List<(TriangularMesh3D SubMesh, bool[] Sides)>();

      foreach ((TriangularMesh3D subMesh, bool[] sides) in meshesWithSides) {
        // A sub-mesh with no bounding box is dropped, along with all of its triangles.
        if (!subMesh.TryGetBoundingBox(out Box boundingBox)) {
          continue;
        }

        BoundingBoxPlaneRelation relation = boundingBox.GetPlaneRelation(plane);

        // The negative case still goes through per-triangle classification. This keeps vertices
        // lying on the plane, which count as positive, correctly assigned.
        if (relation == BoundingBoxPlaneRelation.OnNegativeSide) {
          ClassifyAndAppend(result, subMesh, sides, plane);
        }
        else if (relation == BoundingBoxPlaneRelation.OnPositiveSide) {
          // Whole-mesh shortcut: the mesh is passed on unchanged with a positive flag.
          result.Add((subMesh, AppendSide(sides, true)));
        }
        else {
          // Bounding box straddles the plane — fall through to per-triangle
          // classification which may still resolve the split.
          ClassifyAndAppend(result, subMesh, sides, plane);
        }
      }

      return result;
    }

    /// <summary>
    /// Classifies each triangle edge against a plane and splits the mesh into
    /// positive-side and negative-side groups, appending them to the result list.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void ClassifyAndAppend(List<(TriangularMesh3D SubMesh, bool[] Sides)> result,
      TriangularMesh3D mesh, bool[] sides, Plane plane) {
      var points = new List<Point3D>(mesh.Nodes);
      int[] indices = mesh.VertexIndices;
      var positiveIndices = new List<int>();
      var negativeIndices = new List<int>();

      // Indices are read three at a time, so their count must be a multiple of three.
      for (int i = 0; i < indices.Length; i += 3) {
        Point3D p0 = points[indices[i]];
        Point3D p1 = points[indices[i + 1]];
        Point3D p2 = points[indices[i + 2]];

        (bool allPositive, bool allNegative) = GetPlaneSides(new[] { p0, p1, p2 }, plane);

        if (allPositive) {
          positiveIndices.Add(indices[i]);
          positiveIndices.Add(indices[i + 1]);
          positiveIndices.Add(indices[i + 2]);
        }
        else if (allNegative) {
          negativeIndices.Add(indices[i]);
          negativeIndices.Add(indices[i + 1]);
          negativeIndices.Add(indices[i + 2]);
        }
        else {
          // Truly intersecting triangle — straddles the plane, so it is cut along it.
          SplitTriangle(points, indices[i], indices[i + 1], indices[i + 2], plane, positiveIndices, negativeIndices);
        }
      }

      // Both sub-meshes keep the full point array, with the cut points added at its end, and refer
      // to it only through their index lists.
      Point3D[] nodes = [.. points];
      if (positiveIndices.Count > 0) {
        result.Add((new TriangularMesh3D(nodes, [.. positiveIndices]), AppendSide(sides, true)));
      }

      if (negativeIndices.Count > 0) {
        result.Add((new TriangularMesh3D(nodes, [.. negativeIndices]), AppendSide(sides, false)));
      }
    }

    /// <summary>
    /// Cuts a triangle that straddles a plane: the vertex alone on its side keeps one triangle, the
    /// other two vertices the quadrilateral left over, as two triangles, all in the triangle's own
    /// winding. The two cut points are added to <paramref name="points"/>. Vertices on the plane
    /// count as positive.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void SplitTriangle(List<Point3D> points, int a, int b, int c, Plane plane,
      List<int> positiveIndices, List<int> negativeIndices) {
      int[] vertices = [a, b, c];
      bool[] positive = vertices.Select(v => plane.GetSignedDistanceToPoint(points[v]) >= 0).ToArray();
      int lone = positive[0] == positive[1] ? 2 : positive[0] == positive[2] ? 1 : 0;
      int v0 = vertices[lone], v1 = vertices[(lone + 1) % 3], v2 = vertices[(lone + 2) % 3];
      int cut1 = AddCutPoint(points, v0, v1, plane);
      int cut2 = AddCutPoint(points, v0, v2, plane);

      (List<int> loneSide, List<int> otherSide) = positive[lone]
        ? (positiveIndices, negativeIndices)
        : (negativeIndices, positiveIndices);
      loneSide.AddRange([v0, cut1, cut2]);
      otherSide.AddRange([cut1, v1, v2, cut1, v2, cut2]);
    }

    /// <summary>
    /// Adds the point where the edge between two vertices on opposite sides meets the plane, and
    /// returns its index. The point is no node of the plate, so its thickness is read at the node
    /// its index wraps to: the plate's one thickness, as the loader gives every plate.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static int AddCutPoint(List<Point3D> points, int from, int to, Plane plane) {
      double dFrom = plane.GetSignedDistanceToPoint(points[from]);
      double dTo = plane.GetSignedDistanceToPoint(points[to]);
      points.Add(points[from] + ((points[to] - points[from]) * (dFrom / (dFrom - dTo))));
      return points.Count - 1;
    }

    /// <summary>
    /// Classifies a set of points against a plane, determining whether all points lie
    /// on the positive side, all on the negative side, or on opposite sides.
    /// Points on the plane count as positive.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static (bool AllPositive, bool AllNegative) GetPlaneSides(Point3D[] positions, Plane plane) {
      bool hasPositive = false;
      bool hasNegative = false;

      foreach (Point3D position in positions) {
        double signedDistance = plane.GetSignedDistanceToPoint(position);

        if (signedDistance > 0) {
          hasPositive = true;
        }

        if (signedDistance < 0) {
          hasNegative = true;
        }
      }

      // Zero distance counts as neither side, so a triangle lying fully in the plane is
      // all-positive. Example: distances (0, 2, 0) give (true, false).
      return (!hasNegative, hasNegative && !hasPositive);
    }

    /// <summary>
    /// Assigns each sub-mesh from the plate-straddling split to its corresponding convex region
    /// by constructing triangle data with per-vertex thickness and delegating to the appropriate builder.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void AssignSubMeshesToRegions(
      List<(TriangularMesh3D SubMesh, bool[] Sides)> meshesWithSides, Plate plate, SlicingContext context) {
      foreach ((TriangularMesh3D resultMesh, bool[] sides) in meshesWithSides) {
        var regionSig = new RegionSignature(sides);

        // Equal signatures from different plates map to the same builder, so pieces from different
        // plates are merged.
        if (!context.RegionBuilders.TryGetValue(regionSig, out RegionBuilder? builder)) {
          builder = new RegionBuilder();
          context.RegionBuilders[regionSig] = builder;
        }

        AddTrianglesFromMesh(resultMesh, plate, builder);
      }
    }

    /// <summary>
    /// Interpolates vertex thicknesses from the source plate and adds each triangle
    /// to the region builder's element list.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void AddTrianglesFromMesh(TriangularMesh3D resultMesh, Plate plate, RegionBuilder builder) {
      foreach (int triangleIndex in resultMesh.GetTriangleIndices()) {
        (int i0, int i1, int i2) = resultMesh.GetTriangleVertexIndices(triangleIndex);
        Point3D p0 = resultMesh.Points[i0];
        Point3D p1 = resultMesh.Points[i1];
        Point3D p2 = resultMesh.Points[i2];

        (double th0, double th1, double th2) = GetTriangleThicknesses(resultMesh, plate, triangleIndex);

        builder.AddTrianglePlate(new TriangleData(p0, p1, p2, th0, th1, th2), plate.Material!,
          plate.PositiveHydroPressureOnLLC);
      }
    }

    /// <summary>
    /// Retrieves the triangle data and linearly interpolates thicknesses at the triangle's three vertices.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static (double th0, double th1, double th2) GetTriangleThicknesses(TriangularMesh3D mesh,
      Plate plate, int triangleIndex) {
      TriangulationTriangleData? td = mesh.TriangleData(triangleIndex);
      // A missing triangle record becomes coordinate 0 for all three thicknesses. The values are
      // then divided by 1000 when the plate is created.
      return (
        plate.GetInterpolatedThickness(td?.P0 ?? 0, 0).value,
        plate.GetInterpolatedThickness(td?.P1 ?? 0, 0).value,
        plate.GetInterpolatedThickness(td?.P2 ?? 0, 0).value);
    }

    /// <summary>
    /// Creates a new region signature array by extending an existing one with an additional
    /// side-of-plane flag.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool[] AppendSide(bool[] existing, bool value) {
      var sides = new bool[existing.Length + 1];
      Array.Copy(existing, sides, existing.Length);
      sides[existing.Length] = value;
      return sides;
    }

    /// <summary>
    /// Returns the existing <see cref="RegionBuilder"/> for the given signature, or creates
    /// and registers a new one if no match is found.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static RegionBuilder GetOrCreateBuilder(
      Dictionary<RegionSignature, RegionBuilder> builders, RegionSignature signature) {
      if (!builders.TryGetValue(signature, out RegionBuilder? builder)) {
        builder = new RegionBuilder();
        builders[signature] = builder;
      }

      return builder;
    }

    /// <summary>
    /// Iterates all <see cref="Plate"/> elements in the source model, builds their triangulation,
    /// and assigns each sub-mesh to the appropriate convex <see cref="RegionBuilder"/>.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static SlicingContext CollectRegionBuilders(SuperElement source,
      IReadOnlyList<Plane> cuttingPlanes) {
      var context = new SlicingContext(source, cuttingPlanes);

      foreach (Element element in source.Elements) {
        if (element is not Plate plate || plate.Material == null) {
          continue;
        }

        ProcessPlate(plate, context);
      }

      return context;
    }

    /// <summary>
    /// Builds the final list of <see cref="SuperElement"/> results from the region builders in the context,
    /// sorting by element count descending so the largest region is the main body.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static List<SuperElement> BuildSliceResults(SlicingContext context, int startTypeNumber) {
      // The sort keys on ElementCount, so a whole plate and a single triangle weigh the same. Tied
      // regions keep dictionary enumeration order.
      var sortedRegions = context.RegionBuilders
        .OrderByDescending(x => x.Value.ElementCount)
        .ToList();
      var results = new List<SuperElement>();
      for (int r = 0; r < sortedRegions.Count; r++) {
        // Type numbers follow the sorted order, so the region with the most elements gets
        // startTypeNumber.
        SuperElement result = sortedRegions[r].Value.Build(
          startTypeNumber + r,
          context.Source);
        results.Add(result);
      }

      return results;
    }
  }
}
