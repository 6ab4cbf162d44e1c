/*
 * Serializes a super element as a sequence of SIF cards through a SifWriter: an info comment, the
 * unit card, the node group, the element group, thickness cards, material property cards, load
 * case cards and finally per-load-case hydro pressure assignments. Write is the only entry point
 * and fixes this order. The material and thickness arrays are built once in Write and shared by
 * the element and property writers, so element references and card ids use the same positions.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using GALDALOR.Sesam.Commons.IO;
using OBBEBEX.One.Geometry;
using QuantityTypes;
using GALDALOR.Belvara.Commons.ElementModel;

namespace GALDALOR.Sesam.Commons.ElementModel {
  public static class SuperElementWriter {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Write(SuperElement superElement, SifWriter w, string? info = null) {
      WriteInfoCard(w, info ?? string.Empty);
      WriteUnitsCard(w, superElement);
      WriteNodes(w, superElement);

      // Materials and thicknesses are snapshotted into arrays here because elements refer to them
      // by position; building them again later could give a different order and break those
      // references.
      Material[] materialsArray = superElement.MaterialsOnElements.ToArray();
      Thickness[] thicknessesArray = superElement.ThicknessesOfElements.Select(t => t.UnitValue).ToArray();

      WriteElements(w, superElement, materialsArray, thicknessesArray);
      WriteThicknesses(w, thicknessesArray);
      WriteMaterials(w, materialsArray);
      WriteLoadCases(w, superElement);

      // Currently we only add the per-element hydro pressure to beams
      foreach (int llcNumber in superElement.LoadCaseNumbers) {
        WriteHydroPressures(w, superElement, llcNumber);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void WriteInfoCard(SifWriter w, string info) {
      w.AppendComment(info);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void WriteUnitsCard(SifWriter w, SuperElement superElement) {
      // Each unit is taken from the first ModelSize entry whose unit is of the wanted kind, so the
      // model size is expected to hold a length, force, temperature, time, mass and angle unit.
      w.AppendUnitCard(superElement.ModelSize[(superElement.ModelSize.Units.FindIndex(x => x is LengthUnit))].Unit,
                       superElement.ModelSize[(superElement.ModelSize.Units.FindIndex(x => x is ForceUnit))].Unit,
                       superElement.ModelSize[(superElement.ModelSize.Units.FindIndex(x => x is TemperatureUnit))].Unit,
                       superElement.ModelSize[(superElement.ModelSize.Units.FindIndex(x => x is TimeUnit))].Unit,
                       superElement.ModelSize[(superElement.ModelSize.Units.FindIndex(x => x is MassUnit))].Unit,
                       superElement.ModelSize[(superElement.ModelSize.Units.FindIndex(x => x is AngleUnit))].Unit);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void WriteNodes(SifWriter w, SuperElement superElement) {
      w.AppendGroupComment(SifElementType.NODE, superElement.NodePositions.Length);
      // NodePositions and NodeNumbers are read as parallel arrays, so entry i of both describes
      // the same node and both must have the same length.
      for (int i = 0; i < superElement.NodePositions.Length; i++) {
        w.AppendPoint3DCard(superElement.NodePositions[i], superElement.NodeNumbers[i]);
      }

      // A null card ends each group that starts with a group comment.
      w.AppendNullCard();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void WriteElements(SifWriter w, SuperElement superElement, Material[] materialsArray, Thickness[] thicknessesArray) {
      w.AppendGroupComment(SifElementType.ELEMENT, superElement.Elements.Count);
      foreach (Element element in superElement.Elements) {
        WriteElementReference(w, element, materialsArray, thicknessesArray);
      }

      w.AppendNullCard();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void WriteElementReference(SifWriter w, Element element, Material[] materialsArray, Thickness[] thicknessesArray) {
      element.Write(w, materialsArray, thicknessesArray);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void WriteThicknesses(SifWriter w, Thickness[] thicknessesArray) {
      foreach (Thickness current in thicknessesArray) {
        double thickness = current.Value;
        // The id is the 1-based position of the first thickness with an equal value, so duplicates
        // share one id: values 0.01, 0.02, 0.01 give ids 1, 2, 1, and a card is still written for
        // each entry.
        int matid = thicknessesArray.IndexOf(t => t.Value == thickness);
        // A zero thickness is written as -1.0 rather than 0.
        w.AppendThicknessCard(thickness == 0 ? -1.0 : thickness, matid + 1);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void WriteMaterials(SifWriter w, Material[] materialsArray) {
      foreach (Material material in materialsArray) {
        // Each material produces five property cards, numbered 1 to 5, for E, Nu, G, density and
        // thermal expansion.
        w.AppendMaterialPropertyCard(material.Matid, 1, material.E(), 0);
        w.AppendMaterialPropertyCard(material.Matid, 2, material.Nu(), 1);
        w.AppendMaterialPropertyCard(material.Matid, 3, material.G(), 0);
        w.AppendMaterialPropertyCard(material.Matid, 4, material.Rho.Value, material.Rho.Unit);
        w.AppendMaterialPropertyCard(material.Matid, 5, material.Alpha.Value, material.Alpha.Unit);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void WriteLoadCases(SifWriter w, SuperElement superElement) {
      foreach (int llc in superElement.LoadCaseNumbers) {
        w.AppendLoadCaseCard(llc, false);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void WriteHydroPressures(SifWriter w, SuperElement superElement, int llc) {
      foreach (Element element in superElement.Elements) {
        switch (element) {
          case Beam beam:
            if (beam.HasHydro(llc)) {
              // Each beam with hydro data for this load case gets its own assign card, pressure
              // list and closing null card; the load case number is narrowed to short for the
              // card.
              w.AppendAssignCard(SifElementType.HYDRO_PRESSURE, beam.Number, (short)llc);
              w.AppendSeList(beam.GetHydroPressureString(llc));
              w.AppendNullCard();
            }
            break;

          default:
            break;
        }
      }
    }
  }
}
