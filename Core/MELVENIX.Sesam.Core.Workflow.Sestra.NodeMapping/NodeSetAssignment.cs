/*
 * Assignment of a value to every node found in a named node set.
 */
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementNodeMappingCommon;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.NodeMapping
{
    public class NodeSetAssignment<T>:Assignment<T>
    {
        public string NodeSet { get; set; }
    }
}
