/*
 * Contract for one finite element: internal and external ids, its nodes, lists of materials,
 * sections, eccentricities and beam orientations, element data links and a text description.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface IFiniteElement
    {
        int Id { get; }
        int ExternalId { get; }
        List<IFiniteElementNode> Nodes { get; }
        List<ISesamCoreMaterial> Material { get; }
        List<DataTypes.INodalSection> Section { get; }
        List<DataTypes.INodalEccentricities> Eccentricity { get; }
        List<DataTypes.INodalBeamOrientation> Orientation { get; }
        /// <summary>
        /// ElementDataDefinition and ReferenceToElementData are the only members with setters;
        /// everything else is read-only.
        /// </summary>
        DataTypes.IElementDataDefinition ElementDataDefinition { get; set; }
        DataTypes.IReferenceToElementData ReferenceToElementData { get; set; }
        string GetDescription();
    }
}
