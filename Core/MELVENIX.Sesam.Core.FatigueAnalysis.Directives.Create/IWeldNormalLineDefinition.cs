using MELVENIX.Sesam.Core.Directives;
using System;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create
{
    /// <summary>
    /// The WeldLineDefinition
    /// </summary>
    public interface IWeldNormalLineDefinition
    {
        /// <summary>
        /// Gets the definition type.
        /// </summary>
        WeldNormalLineDefinitionType Type { get; }
    }

    /// <summary>
    /// The definition types for WeldLineNormal.
    /// </summary>
    public enum WeldNormalLineDefinitionType
    {
        /// <summary>
        /// The nodes type of definition, where the XYZ coordinates are defined by 2 nodes.
        /// </summary>
        Nodes,
        /// <summary>
        /// The coordinates type of definition, where the XYZ coordinates are defined by 2 vector coordinates.
        /// </summary>
        Coordinates
    }
}
