using System.Collections.Generic;
using System.Runtime.CompilerServices;
using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons.Geometry.Evaluation;

namespace GALDALOR.Sesam.Commons.ElementModel {
  /// <summary>
  /// Model class contain a mesh representation of a super element model.
  /// </summary>
  public class TriangulatedModel {
    private int m_LoadCase;
    private SuperElementModel m_Model;
    private Dictionary<int, TriangularMesh3D> m_Triangulations = new Dictionary<int, TriangularMesh3D>();

    /// <summary>
    /// Triangulate the plates of the super element model.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public TriangulatedModel(SuperElementModel sem, int loadCase = 1) {
      LoadCase = loadCase;
      Model = sem;
      Triangulate();
    }

    /// <summary>
    /// The load case used for the triangulation.
    /// </summary>
    public int LoadCase { [MethodImpl(MethodImplOptions.NoInlining)] get => m_LoadCase; [MethodImpl(MethodImplOptions.NoInlining)] private set => m_LoadCase = value; }

    /// <summary>
    /// The triangulated super element model.
    /// </summary>
    public SuperElementModel Model { [MethodImpl(MethodImplOptions.NoInlining)] get => m_Model; [MethodImpl(MethodImplOptions.NoInlining)] private set => m_Model = value; }

    /// <summary>
    /// Plate meshes keyed by element number.
    /// </summary>
    public Dictionary<int, TriangularMesh3D> Triangulations { [MethodImpl(MethodImplOptions.NoInlining)] get => m_Triangulations; [MethodImpl(MethodImplOptions.NoInlining)] private set => m_Triangulations = value; }

    /// <summary>
    /// Gets the volume of a sub-part of the element model delimited by a plane.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public double GetPartVolumeAndArea(Plane plane, out Point3D centre, out double area, out Point3D centreOfArea) {
      double totalVolume = 0;
      double totalArea = 0;
      double cx = 0;
      double cy = 0;
      double cz = 0;
      double cax = 0;
      double cay = 0;
      double caz = 0;
      Model.TraverseSuperElements((shn, se, transform) => {
        // The elements of each visited super element are read, and the transform is not
        // applied.
        foreach (Element element in se.Elements) {
          if (element is not Plate p) {
            continue;
          }

          // Only plates that have a stored mesh with a bounding box count toward the totals.
          if (!Triangulations.TryGetValue(p.Number, out TriangularMesh3D? t) ||
              !t.TryGetBoundingBox(out Box boundingBox)) {
            continue;
          }

          BoundingBoxPlaneRelation r = boundingBox.GetPlaneRelation(plane);
          // Plates entirely on the positive side are skipped. Plates that cross the plane are
          // counted in full.
          if (r == BoundingBoxPlaneRelation.OnPositiveSide) {
            continue;
          }

          double volume = t.GetVolume();
          // Meshes with negative volume add nothing to either volume or area.
          if (volume < 0) {
            continue;
          }

          totalVolume += volume;
          t.GetVolumeCenterPoint(out Point3D volumeCenter);
          // Centres are weighted by volume (and area) and averaged after the walk.
          cx += volumeCenter.X * volume;
          cy += volumeCenter.Y * volume;
          cz += volumeCenter.Z * volume;
          double plateArea = t.GetArea(out Point3D areaCenter);
          totalArea += plateArea;
          cax += areaCenter.X * plateArea;
          cay += areaCenter.Y * plateArea;
          caz += areaCenter.Z * plateArea;
        }
      });

      centre = totalVolume != 0 ? new Point3D(cx / totalVolume, cy / totalVolume, cz / totalVolume) : new Point3D(cx, cy, cz);
      centreOfArea = totalArea != 0 ? new Point3D(cax / totalArea, cay / totalArea, caz / totalArea) : new Point3D(cax, cay, caz);
      area = totalArea;
      return totalVolume;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public double GetVolume() {
      double totalVolume = 0;
      Model.TraverseSuperElements((shn, se, transform) => {
        foreach (Element element in se.Elements) {
          if (element is not Plate p) {
            continue;
          }

          if (Triangulations.TryGetValue(p.Number, out TriangularMesh3D? t)) {
            totalVolume += t.GetVolume();
          }
        }
      });

      return totalVolume;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Triangulate() {
      Model.TraverseSuperElements(
        (shn, se, transform) => {
          foreach (Element e in se.Elements) {
            switch (e) {
              case Plate p:
                // Meshes are keyed by element number, so the first plate seen with a number is
                // used and later ones are skipped.
                if (!Triangulations.ContainsKey(p.Number)) {
                  Triangulations.Add(p.Number,
                    p.CreateTriangulatedMesh(se));
                }
                break;

              // Beams, solids and other elements get no mesh here.
              case Beam b:
                continue;

              default:
                continue;
            }
          }
        });
    }
  }
}
