using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using GALDALOR.Sesam.Commons.Geometry.Evaluation;

namespace GALDALOR.Sesam.Commons.ElementModel {
  /// <summary>
  /// Exposes methods for triangulation of a super element model.
  /// </summary>
  public static class SuperElementTriangulator {
    /// <summary>
    /// Creates a triangular mesh representation from all plates.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static TriangularMesh3D Triangulate(SuperElement superElement, int loadCase,
      IEnumerable<int> excludedElementNumbers) {
      // Solids are turned off, so the mesh holds plates only. The lookup uses the top model's type
      // number, which is always added.
      TriangularMesh3D result = Triangulate(superElement, loadCase, new TriangulationOptions {
        TriangulateSolids = false,
        ExcludedElementNumbers = excludedElementNumbers
      }).MeshByPartnr[superElement.TypeNumber];
      return result;
    }

    /// <summary>
    /// Creates triangle mesh representations of the super element model using the specified options.
    /// </summary>
    /// <param name="superElement">The super element model to triangulate.</param>
    /// <param name="loadCase">Specifies the load case number to use for the triangulation.</param>
    /// <param name="options">The options to use when triangulating the model.</param>
    /// <returns>A collection of triangulated meshes for the model, keyed by the part number.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Triangulation Triangulate(SuperElement superElement, int loadCase, TriangulationOptions options) {
      // Returns an empty triangulation instead of throwing when neither element kind is chosen.
      if (!options.TriangulatePlates && !options.TriangulateSolids) {
        Trace.TraceError($"The selected triangulation options cannot produce any meshes as both {nameof(options.TriangulatePlates)}" +
          $" and {nameof(options.TriangulateSolids)} options are set to false");
        return new Triangulation(new Dictionary<int, TriangularMesh3D>());
      }

      var superElementNumberToMesh = new Dictionary<int, TriangularMesh3D>();

      // Create one mesh out of the selected plates and solids at the base super-element level.
      var builder = new TriangularMesh3DBuilder();
      var triangleTags = new List<object>();
      List<Element> elements = superElement.Elements
        .Where(e => (options.TriangulatePlates && e is Plate) || (options.TriangulateSolids && e is Solid))
        .ToList();

      foreach (Element element in elements) {
        if (!ShouldTriangulateElement(element, loadCase, options)) {
          continue;
        }

        AddElementTrianglesToMesh(element, loadCase, builder, triangleTags);
      }

      // The builder is stored as the mesh, so this entry holds everything added above.
      superElementNumberToMesh[superElement.TypeNumber] = builder;

      foreach (SuperElement se in superElement.Substructures) {
        // Create a mesh out of the substructure of the super element using recursion.
        TriangularMesh3D subStructureMesh = Triangulate(se, loadCase, options).MeshByPartnr[se.TypeNumber];
        // A later substructure with the same type number overwrites the earlier one.
        superElementNumberToMesh[se.TypeNumber] = subStructureMesh;
      }

      return new Triangulation(superElementNumberToMesh);
    }

    /// <summary>
    /// Generates beam triangulation for the super element.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static TriangularMesh3D TriangulateBeams(SuperElement superElement, BeamMeshOptions options, IEnumerable<string> excludeSections) {
      // Mutates the caller's options, so the excluded profiles stay on it after this call.
      foreach (string s in excludeSections) {
        options.AddExcludedProfile(s);
      }

      return TriangulateBeams(superElement, options);
    }

    /// <summary>
    /// Generates beam triangulation for the super element.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static TriangularMesh3D TriangulateBeams(SuperElement superElement, BeamMeshOptions options) {
      var beams = superElement.Elements.OfType<Beam>().ToList();
      // With no beams an empty mesh is returned, so callers never get null.
      return beams.Any()
        ? TriangularMesh3D.CreateForBeams(beams, options)
        : TriangularMesh3D.Create();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool ShouldTriangulateElement(Element element, int loadCase, TriangulationOptions options) {
      // An element is kept when its hydro pressure is positive for the load case, even if it is
      // listed as excluded. When the exclusion list is null, every element is kept.
      return element.HydroPressureIsPositiveOnLLC(loadCase) || options.ExcludedElementNumbers?.Contains(element.Number) != true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void AddElementTrianglesToMesh(Element element, int loadCase,
      TriangularMesh3DBuilder b, List<object> triangleTags) {
      // Requires the element to already hold a triangulation. The load case and tag list are not
      // used here.
      b.AddTriangles(element.Triangulation!.Mesh, null, (string?)null);
    }
  }
}
