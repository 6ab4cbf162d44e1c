/*
 * Static lookups keyed by element type, plus a lookup from a node number to its position in an
 * element's node list. They map each element type to the result record that holds its results,
 * mark which types count as core elements, and give the number of nodes used for extrapolation.
 * The lookups do not all cover the same types, so a type that one method accepts can still throw
 * in another.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model
{
  public static class FiniteElementDefinitions
  {
    #region --    Finite element side dependent quantities --

    /// <summary>
    /// Returns the zero-based position of nodeNumber in nodin and stops at the first match. For
    /// example, nodin = {12, 7, 30} and nodeNumber = 7 give 1. An empty sequence, or one that lacks
    /// the node, throws an ApplicationException instead of returning a sentinel.
    /// </summary>
    public static int GetInternalNodeNumber(int nodeNumber, IEnumerable<int> nodin)
    {
      var internalNodeNumber = 0;
      foreach (var nodin1 in nodin)
      {
        if (nodin1 == nodeNumber)
          return internalNodeNumber;
        internalNodeNumber++;
      }
      throw new ApplicationException("FiniteElementDefinitions.GetInternalNodeNumber - Internal node number not connected to the current element - node number = " + nodeNumber.ToString(CultureInfo.InvariantCulture));
    }

    public static string GetBasicResultType(CoreDefinitions.SesamFiniteElementType elementType)
    {
      // Beam and spring elements map to "RVFORCES", and every other listed type maps to
      // "RVSTRESS".
      string basicResultType;
      switch (elementType) 
      {
        // VECTOR VALUES STORED IN RVFORCES
        case CoreDefinitions.SesamFiniteElementType.BEAM_ELEMENT:     // BEAS
        case CoreDefinitions.SesamFiniteElementType.SPRING_ELEMENT:   // SPRN, SPRELM
          basicResultType = "RVFORCES";
          break;
        case CoreDefinitions.SesamFiniteElementType.BEAM_ELEMENT_2D: 
        case CoreDefinitions.SesamFiniteElementType.BEAM_ELEMENT_SEC20:
        case CoreDefinitions.SesamFiniteElementType.TRIAD_ELEMENT:    // TRIAD
        case CoreDefinitions.SesamFiniteElementType.CBUSH_ELEMENT:    // BUSH
        case CoreDefinitions.SesamFiniteElementType.DAMPER_ELEMENT_DAMP6:  // DAMBUSH
        case CoreDefinitions.SesamFiniteElementType.DAMPER_ELEMENT_DAMPING_3D:// DAMP3D
        case CoreDefinitions.SesamFiniteElementType.DAMPER_ELEMENT_GENERALISED_DOF:   // GDAMP
        case CoreDefinitions.SesamFiniteElementType.MEMBRANE_ELEMENT:
        case CoreDefinitions.SesamFiniteElementType.BENDING_PLATE_ELEMENT:
        case CoreDefinitions.SesamFiniteElementType.BENDING_SHELL_ELEMENT:
        case CoreDefinitions.SesamFiniteElementType.MEMBRANE_ELEMENT_TRIA3:
        case CoreDefinitions.SesamFiniteElementType.MEMBRANE_ELEMENT_QUAD4:     // MEMBRANE
        case CoreDefinitions.SesamFiniteElementType.MASS_ELEMENT_DIAGONAL_MATRIX:     // MASS
        case CoreDefinitions.SesamFiniteElementType.MASS_ELEMENT_6_TERM:      // MASSELEMENT_6_TERM
        case CoreDefinitions.SesamFiniteElementType.MASS_ELEMENT_3_TERM:      // MASSELEMENT_3_TERM
        case CoreDefinitions.SesamFiniteElementType.MASS_ELEMENT_3_TERM_PLANE:    // MASSELEMENT_3_TERM_PLANE
        case CoreDefinitions.SesamFiniteElementType.MASS_ELEMENT:     // MASSELEMENT
        case CoreDefinitions.SesamFiniteElementType.SHEAR_PANEL_ELEMENT:
        case CoreDefinitions.SesamFiniteElementType.BENDING_PLATE_ELEMENT_QUAD4:
          basicResultType = "RVSTRESS";
          break;
        default:
          // Types not listed above throw instead of falling back to a default record.
          throw new ArgumentOutOfRangeException("FiniteElementDefinitions.GetBasicResultType -- No basic result type defined for element type -- Eltype = " + elementType.ToString());
      }
      return basicResultType;
    }

    /// <summary>
    /// Returns true only for the listed types. BEAM_ELEMENT and SPRING_ELEMENT are absent, so both
    /// return false here even though GetBasicResultType maps them to "RVFORCES".
    /// </summary>
    public static bool IsSesamCoreFiniteElement(CoreDefinitions.SesamFiniteElementType elementType)
    {
      switch (elementType) 
      {
        case CoreDefinitions.SesamFiniteElementType.MEMBRANE_ELEMENT: 
        case CoreDefinitions.SesamFiniteElementType.BENDING_PLATE_ELEMENT:
        case CoreDefinitions.SesamFiniteElementType.TRIAD_ELEMENT:
        case CoreDefinitions.SesamFiniteElementType.BENDING_SHELL_ELEMENT:
        case CoreDefinitions.SesamFiniteElementType.MEMBRANE_ELEMENT_QUAD4:     // MEMBRANE
        case CoreDefinitions.SesamFiniteElementType.MEMBRANE_ELEMENT_TRIA3:     // MEMBRANE
        case CoreDefinitions.SesamFiniteElementType.BEAM_ELEMENT_SEC20:
        case CoreDefinitions.SesamFiniteElementType.BEAM_ELEMENT_2D:
        case CoreDefinitions.SesamFiniteElementType.CBUSH_ELEMENT:   // BUSH
        case CoreDefinitions.SesamFiniteElementType.MASS_ELEMENT_6_TERM:      // MASSELEMENT_6_TERM
        case CoreDefinitions.SesamFiniteElementType.MASS_ELEMENT_3_TERM:      // MASSELEMENT_3_TERM
        case CoreDefinitions.SesamFiniteElementType.MASS_ELEMENT_3_TERM_PLANE:    // MASSELEMENT_3_TERM_PLANE
        case CoreDefinitions.SesamFiniteElementType.MASS_ELEMENT:     // MASSELEMENT
        case CoreDefinitions.SesamFiniteElementType.DAMPER_ELEMENT_DAMPING_3D:// DAMP3D
        case CoreDefinitions.SesamFiniteElementType.DAMPER_ELEMENT_GENERALISED_DOF:   // GDAMP
        case CoreDefinitions.SesamFiniteElementType.DAMPER_ELEMENT_DAMP6:  // DAMBUSH
        case CoreDefinitions.SesamFiniteElementType.SHEAR_PANEL_ELEMENT:
        case CoreDefinitions.SesamFiniteElementType.BENDING_PLATE_ELEMENT_QUAD4:
          return true;  // Returns true for all SESAM core elements
        default:
          return false; // Returns false for all other elements
      }
    }

    /// <summary>
    /// Covers only plate, shell, shear panel and membrane types; every other type, beams and masses
    /// included, throws NotImplementedException.
    /// </summary>
    public static int NumberOfExtrapolationNodes(CoreDefinitions.SesamFiniteElementType elementType)
    {
      switch (elementType) 
      {
        // 3 NODES EXTRAPOLATION
        case CoreDefinitions.SesamFiniteElementType.BENDING_PLATE_ELEMENT:
        case CoreDefinitions.SesamFiniteElementType.BENDING_SHELL_ELEMENT:
        case CoreDefinitions.SesamFiniteElementType.SHEAR_PANEL_ELEMENT:              // Shear panel
          return 3;
        // Falls through to the cases below, so MEMBRANE_ELEMENT_QUAD4 gives 4 even though it sits
        // above the four-node heading.
        case CoreDefinitions.SesamFiniteElementType.MEMBRANE_ELEMENT_QUAD4: 
        // 4 NODES EXTRAPOLATION
        case CoreDefinitions.SesamFiniteElementType.MEMBRANE_ELEMENT:
        case CoreDefinitions.SesamFiniteElementType.BENDING_PLATE_ELEMENT_QUAD4:       // Bending plate
          return 4;
        default:
          throw new NotImplementedException("FiniteElementDefinitions.NumberOfExtrapolationNodes -- Illegal element type -- elementType = " + elementType.ToString());
      }
   }
    #endregion
  }
}
