/*
 * Translates internal node and element ids into their positions within sorted, duplicate-free
 * lists of the ids that were loaded. For example, loaded nodes {7, 3, 7, 5} are stored as [3, 5,
 * 7], so GetNodeIndices([7, 3]) yields [2, 0]. A null input list is skipped, which leaves that
 * list empty, so every later lookup or check against it throws. The Verify methods throw on the
 * first id that is not found.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase
{
    public class PrecomputeIndexation
    {
        private List<int> loadedNodes = new();
        private List<int> loadedElements = new();
        public PrecomputeIndexation(IEnumerable<int> loadedNodes, IEnumerable<int> loadedElements)
        {
            AddLoadedNodes(loadedNodes);
            AddLoadedElements(loadedElements);
        }

        public IEnumerable<int> GetNodeIndices(IEnumerable<int> nodes)
        {
            return GetIndices(nodes, loadedNodes);
        }

        public IEnumerable<int> GetElementIndices(IEnumerable<int> elements)
        {
            return GetIndices(elements, loadedElements);
        }

        public void VerifyNodesExist(IEnumerable<int> nodes)
        {
            VerifyEntitiesExist(nodes, loadedNodes, "node");
        }

        public void VerifyElementsExist(IEnumerable<int> elements)
        {
            VerifyEntitiesExist(elements, loadedElements, "element");
        }

        public void VerifyEntitiesExist(IEnumerable<int> nodesOrElements, List<int> loadedNodesOrElements, string entityType)
        {
            foreach (var nodeOrElement in nodesOrElements)
            {
                    if (!loadedNodesOrElements.Contains(nodeOrElement))
                    {
                        throw new Exception($"Could not find {entityType} with internal id {nodeOrElement} in the precompute indexation. Please verify that a correct unit {entityType}-load response database is provided.");
                    }
            }
        }
        
        private IEnumerable<int> GetIndices(IEnumerable<int> nodesOrElements, List<int> loadedNodesOrElements)
        {
            // IndexOf is a linear search for each id. The Select is deferred, so the Contains
            // check runs it once, and each later enumeration of the result runs it again.
            var indices = nodesOrElements.Select(n => loadedNodesOrElements.IndexOf(n));
            // Any id that is missing gives -1, and the whole lookup fails rather than returning
            // partial indices.
            if (indices.Contains(-1))
            {
                throw new Exception($"Could not find all nodes or elements in the precompute indexation.");
            }

            return indices;
        }

        private void AddLoadedNodes(IEnumerable<int> nodes)
        {
            if (nodes != null)
            {
                loadedNodes.AddRange(nodes);
                // Distinct then Sort keeps the index of an id stable no matter how the input was
                // ordered or repeated.
                loadedNodes = loadedNodes.Distinct().ToList();
                loadedNodes.Sort();
            }
        }

        private void AddLoadedElements(IEnumerable<int> elements)
        {
            if (elements != null)
            {
                loadedElements.AddRange(elements);
                loadedElements = loadedElements.Distinct().ToList();
                loadedElements.Sort();
            }
        }
    }
}
