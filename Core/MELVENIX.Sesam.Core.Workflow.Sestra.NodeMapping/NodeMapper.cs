/*
 * Resolves a value of type T for a node in three tiers: a value assigned to the node id, then a
 * value assigned to a node set containing the node, then a default. Assignments are stored in two
 * dictionaries and a default field. FindAssignedObjectForNode checks them in that order and uses
 * the injected node-set lookup to learn which sets a node belongs to. A later assignment to the
 * same node id or trimmed set name overwrites an earlier one.
 */
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementNodeMappingCommon;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.NodeMapping
{
    public class NodeMapper<T>:INodeMapper<T>
    {
        /// <summary>
        /// nodeSets may be null; FindAssignedObjectForNode then resolves only direct node
        /// assignments and the default.
        /// </summary>
        public NodeMapper(INodeSets nodeSets)
        {
            this.nodeSets = nodeSets;
            this.nodeAssignments = new Dictionary<int, T>();
            this.nodeSetAssignments = new Dictionary<string, T>();
        }

        public void SetDefaultObject(T assignedObject)
        {
            this.defaultAssignment = assignedObject;
        }

        public void AssignObject(int nodeId, T assignedObject)
        {
            this.nodeAssignments[nodeId] = assignedObject;
        }

        public void AssignObject(string nodeSet, T assignedObject)
        {
            // The set name is trimmed here and again at lookup, so " DECK " and "DECK" refer to
            // the same entry.
            this.nodeSetAssignments[nodeSet.Trim()] = assignedObject;
        }

        public void AssignObjects(IEnumerable<Assignment<T>> assignments)
        {
            foreach (var assignment  in assignments)
            {
                if (assignment is NodeAssignment<T> nodeAssignment)
                {
                    AssignObject(nodeAssignment.NodeId, nodeAssignment.Value);
                }
                else
                if (assignment is NodeSetAssignment<T> nodeSetAssignment)
                {
                    AssignObject(nodeSetAssignment.NodeSet, nodeSetAssignment.Value);
                }
                else
                {
                    // An assignment that is neither a node nor a node-set assignment becomes the
                    // default; when there are several such assignments, the last one wins.
                    SetDefaultObject(assignment.Value);
                }
            }
        }

        public void AssignObjects(IEnumerable<Assignment<T>> assignments, IDictionary<int, int> externalToInternalNodeIds)
        {
            foreach (var assignment in assignments)
            {
                if (assignment is NodeAssignment<T> nodeAssignment)
                {
                    // Node ids arrive as external ids and are translated before they are stored.
                    // An id missing from the map makes the dictionary indexer throw. Node-set
                    // names are stored untranslated.
                    var internalNodeId = externalToInternalNodeIds[nodeAssignment.NodeId];
                    AssignObject(internalNodeId, nodeAssignment.Value);
                }
                else if (assignment is NodeSetAssignment<T> nodeSetAssignment)
                {
                    AssignObject(nodeSetAssignment.NodeSet, nodeSetAssignment.Value);
                }
                else
                {
                    SetDefaultObject(assignment.Value);
                }
            }
        }

        public T? FindAssignedObjectForNode(int internalNodeId)
        {
            if (nodeAssignments.TryGetValue(internalNodeId, out var value))
                return value;

            var nodeSetNames = nodeSets?.FindNodeSets(internalNodeId);
            if (nodeSetNames == null || !nodeSetNames.Any())
                return defaultAssignment;
             
            // Sets are tried in the order FindNodeSets returns them. If a node belongs to sets A
            // and B and both have values, A's value is returned.
            foreach (var nodeSetName in nodeSetNames)
            {
                if (nodeSetAssignments.TryGetValue(nodeSetName.Trim(), out value))
                    return value;
            }

            return defaultAssignment;
        }

        public T? GetDefaultObject()
        {
            return defaultAssignment;
        }
        private readonly INodeSets nodeSets;
        private readonly Dictionary<int,T> nodeAssignments;
        private readonly Dictionary<string, T> nodeSetAssignments;
        private T? defaultAssignment;

    }
}
