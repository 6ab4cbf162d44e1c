/*
 * Assignment of a value to a single node, identified by its node id.
 */
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementNodeMappingCommon;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.NodeMapping
{
    public class NodeAssignment<T>:Assignment<T>
    {
        public int NodeId { get; set; }
    }
}
