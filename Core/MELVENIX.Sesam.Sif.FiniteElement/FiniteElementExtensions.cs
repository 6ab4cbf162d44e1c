using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.FiniteElement;

/// <summary>
/// Extension methods for IFiniteElement.
/// </summary>
public static class FiniteElementExtensions
{
    /// <summary>
    /// Every member accepts a null element and returns false, Illegal or null instead of throwing.
    /// </summary>
    extension(IFiniteElement? element)
    {
        /// <summary>
        /// Returns true if the finite element is a beam element.
        /// </summary>
        public bool IsBeamElement()
        {
            if (element?.ElementDataDefinition == null) return false;
            return CoreDefinitions.Is1DElementBeam(element.ElementDataDefinition.SesamFiniteElementType);
        }

        /// <summary>
        /// Returns true if the finite element is a truss element.
        /// </summary>
        public bool IsTrussElement()
        {
            if (element?.ElementDataDefinition == null) return false;
            return CoreDefinitions.Is1DElementTruss(element.ElementDataDefinition.SesamFiniteElementType);
        }

        /// <summary>
        /// Returns true if the finite element is a 1D element (Beam or Truss).
        /// </summary>
        public bool Is1DElement()
        {
            if (element?.ElementDataDefinition == null) return false;
            return CoreDefinitions.Is1DElement(element.ElementDataDefinition.SesamFiniteElementType);
        }

        /// <summary>
        /// Returns true if the finite element is a shell element.
        /// </summary>
        public bool IsShellElement()
        {
            if (element?.ElementDataDefinition == null) return false;
            return CoreDefinitions.Is2DElementShell(element.ElementDataDefinition.SesamFiniteElementType);
        }

        /// <summary>
        /// Returns true if the finite element is a membrane element.
        /// </summary>
        public bool IsMembraneElement()
        {
            if (element?.ElementDataDefinition == null) return false;
            return CoreDefinitions.Is2DElementMembrane(element.ElementDataDefinition.SesamFiniteElementType);
        }

        /// <summary>
        /// Returns true if the finite element is a 2D element (shell or membrane element).
        /// </summary>
        public bool Is2DElement()
        {
            if (element?.ElementDataDefinition == null) return false;
            return CoreDefinitions.Is2DElement(element.ElementDataDefinition.SesamFiniteElementType);
        }

        /// <summary>
        /// Returns the SesamCore finite element dimension.
        /// If the SesamCore element cannot be identified a nagative (illegal) value is returned.
        /// </summary>
        public SesamFiniteElementTypeDimension GetDimension()
        {
            // This is also returned when the type is not recognised.
            if (element?.ElementDataDefinition == null) return SesamFiniteElementTypeDimension.Illegal;
            return CoreDefinitions.GetSesamFiniteElementTypeDimension(element.ElementDataDefinition.SesamFiniteElementType);
        }

        /// <summary>
        /// Get the overall thickness of a finite element.
        /// Returns null if thickness cannot be determined.
        /// </summary>
        public double? GetAverageThickness()
        {
            // A null element or a null node list means the thickness cannot be determined.
            if (element?.Nodes == null) return null;

            double thickness = 0.0;
            int count = 0;
            foreach (IFiniteElementNode node in element.Nodes)
            {
                if (node.HasThickness)
                {
                    double nodaltik = node.Thickness.Thickness;
                    // Nodes without thickness, or with thickness 0 or below, are skipped and left
                    // out of the average. For example, thicknesses 10, 0 and 20 average to 15, not
                    // 10.
                    if (nodaltik > 0.0)
                    {
                        thickness += nodaltik;
                        count++;
                    } // if
                } // if
            } // foreach

            // Returns null when no node has a positive thickness, which also avoids dividing by
            // zero.
            if (count <= 0) return null;
            return thickness / count;
        }
    }
}
