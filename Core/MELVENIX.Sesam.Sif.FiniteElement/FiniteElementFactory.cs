using System.Collections.Generic;

using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement;

/// <summary>
/// This class contains a factory for creating finite element instances
/// </summary>
public static class FiniteElementFactory
{
    /// <summary>
    /// This method provides a finite element instance
    /// </summary>
    /// <param name="gelmnt1">The GELMNT1 card with a full general element description</param>
    /// <param name="gelref1">The GELREF1 card with references to element property tables</param>
    /// <returns>a FiniteElement instance</returns>
    public static IFiniteElement Create(IElementDataDefinition gelmnt1, IReferenceToElementData gelref1)
    {
        // No node list is passed to this overload.
        return new FiniteElement(gelmnt1, gelref1);
    }

    /// <summary>
    /// This method provides a finite element instance
    /// </summary>
    /// <param name="finiteElementNodes">The element type-dependent list of finite element nodes</param>
    /// <param name="gelmnt1">The GELMNT1 card with a full general element description</param>
    /// <param name="gelref1">The GELREF1 card with references to element property tables</param>
    /// <returns>a FiniteElement instance</returns>
    public static IFiniteElement Create(List<IFiniteElementNode> finiteElementNodes, IElementDataDefinition gelmnt1, IReferenceToElementData gelref1)
    {
        // Builds an element with its nodes but without material, section, eccentricity or
        // orientation data.
        return new FiniteElement(finiteElementNodes, gelmnt1, gelref1);
    }

    /// <summary>
    /// This method provides a finite element instance
    /// </summary>
    /// <param name="finiteElementNodes">The element type-dependent list of finite element nodes</param>
    /// <param name="gelmnt1">The GELMNT1 card with a full general element description</param>
    /// <param name="gelref1">The GELREF1 card with references to element property tables</param>
    /// <param name="material">The material list</param>
    /// <param name="section">The section list</param>
    /// <param name="eccentricity">The eccentricity list</param>
    /// <param name="orientation">The orientation list</param>
    /// <returns>a FiniteElement instance</returns>
    public static IFiniteElement Create(List<IFiniteElementNode> finiteElementNodes,
        IElementDataDefinition gelmnt1, IReferenceToElementData gelref1, List<ISesamCoreMaterial> material, List<INodalSection> section, List<INodalEccentricities>? eccentricity, List<INodalBeamOrientation>? orientation)
    {
        // Material and section lists are non-nullable, while eccentricity and orientation may be
        // null.
        return new FiniteElement(finiteElementNodes, gelmnt1, gelref1, material, section, eccentricity, orientation);
    }
}
