using System;
using System.Linq;
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create
{
    /// <summary>
    /// Weldline type Definition who derives from WeldLineDefinition.
    /// </summary>
    public class WeldNormalLineDefinitionNodes : IWeldNormalLineDefinition
    {
        /// <summary>
        /// The type is fixed at Nodes so callers can branch on Type without a type test.
        /// </summary>
        private readonly WeldNormalLineDefinitionType definitionType = WeldNormalLineDefinitionType.Nodes;

        /// <summary>
        /// Gets the definition type.
        /// </summary>
        public WeldNormalLineDefinitionType Type => definitionType;

        /// <summary>
        /// Gets or sets the first node number.
        /// </summary>
        public int Node1 { get; set; }

        /// <summary>
        /// Gets or sets the optional second node number.
        /// </summary>
        public int Node2 { get; set; }

    }
}
