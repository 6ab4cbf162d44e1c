/*
 * Contract for one node: internal and external ids, coordinates, thickness with a HasThickness
 * flag, nodal specification, settable boundary conditions, and transformations keyed by int with a
 * HasTransformation flag. It also lists the elements attached to the node.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface IFiniteElementNode
    {
        int Id { get; }
        int ExternalId { get; }
        INodalCoordinates Coordinates { get; }
        INodalThickness Thickness { get; }
        bool HasThickness { get; }
        INodalSpecification NodalSpecification { get; }
        INodalBoundaryConditions BoundaryConditions { get; set; }
        bool NonTrivialBoundaryCondition { get; }
        SortedDictionary<int, INodalTransformation> Transformation { get; set; }
        bool HasTransformation { get; }
        List<IFiniteElement> Elements { get; }
        string GetDescription();
    }
}
