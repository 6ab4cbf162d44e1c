/*
 * Finds boundary edges of a mesh described by two adjacency maps, one from each element to its
 * nodes and one from each node to its elements, and runs graph searches and sparse
 * elimination-tree steps over them. The boundary routines build undirected edge keys from
 * consecutive element nodes and keep the edges used by one element. They then chain the kept
 * directed edges and reorder the chain so each edge starts where the previous one ends. The
 * searches walk node to element to node, either breadth first with level lists or depth first with
 * discovery numbers. ComputeTheEliminationTree fills and optionally postorders the Parent array of
 * an Ordering, which ComputeFactorCounts then reads to count entries per row and in total.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Graph;

public static class GraphAlgorithmsSparse {
    /// <summary>
    /// The three states mean different things in different routines. In the boundary routines White
    /// marks an edge met once, Black one met again or shared, and Grey one not yet decided. In the
    /// breadth-first searches White is unvisited, Grey queued, and Black finished or excluded by
    /// the caller's marker.
    /// </summary>
    public enum Colours { White, Grey, Black };

    /// <summary>
    /// Builds the boundary by checking, for each element edge, whether another element touches both
    /// of its end nodes, then orders the chain. An edge ending at secondNode is placed at the head,
    /// so after sorting the walk starts with that edge.
    /// </summary>
    public static bool ConstructOuterBoundary(int secondNode, SifApi.Graph.Adjacency elementNodeConnectivity,
                                              SifApi.Graph.Adjacency nodeElementConnectivity,
                                              out LinkedList<ISifIndex> edgeChain) {
        edgeChain = ConstructOuterBoundaryUnsorted(secondNode, elementNodeConnectivity, nodeElementConnectivity);
        if (edgeChain.Count == 0) return false;
        SortTheEdgeChain(edgeChain);
        // Returns true only when the tail's end node equals the head's start node after sorting;
        // only these two entries are compared, and an empty chain has already returned false.
        return edgeChain.Last!.Value.SecndIndex.Equals(edgeChain.First!.Value.FirstIndex);
    }

    /// <summary>
    /// Decides boundary edges by counting how often each undirected edge occurs across elements, so
    /// only the element-to-node map is needed.
    /// </summary>
    public static bool ConstructOuterBoundary(int secondNode, SifApi.Graph.Adjacency elementNodeConnectivity,
                                              out LinkedList<ISifIndex> edgeChain) {
        var edgeColour = InitializeOuterBoundaryColours(elementNodeConnectivity);
        edgeChain = CreateOuterBoundaryChain(secondNode, elementNodeConnectivity, edgeColour);
        if (edgeChain.Count == 0) return false;
        SortTheEdgeChain(edgeChain);
        return edgeChain.Last!.Value.SecndIndex.Equals(edgeChain.First!.Value.FirstIndex);
    }

    /// <summary>
    /// No preferred start: kept edges stay in element and node enumeration order until sorting.
    /// </summary>
    public static bool ConstructOuterBoundary(SifApi.Graph.Adjacency           elementNodeConnectivity,
                                              out LinkedList<ISifIndex> edgeChain) {
        var edgeColour = InitializeOuterBoundaryColours(elementNodeConnectivity);
        edgeChain = CreateOuterBoundaryChain(elementNodeConnectivity, edgeColour);
        if (edgeChain.Count == 0) return false;
        SortTheEdgeChain(edgeChain);
        return edgeChain.Last!.Value.SecndIndex.Equals(edgeChain.First!.Value.FirstIndex);
    }

    /// <summary>
    /// Reorders the chain in place, in a single forward pass, so that each entry's second index
    /// equals the next entry's first index as far as such a link exists. Entries from the head up
    /// to beforeNode form the linked path, and every entry after it is still unlinked. Example:
    /// (1,2),(3,1),(2,3) becomes (1,2),(2,3),(3,1). When no later entry continues the path, the
    /// scan reaches the end and the remaining entries stay behind the path in their old order.
    /// </summary>
    private static void SortTheEdgeChain(LinkedList<ISifIndex> edgeChain) {
        var beforeNode = edgeChain.First;
        if (beforeNode == null) return;
        var         currentNode   = beforeNode.Next;
        // Counts the steps since the last link; a value of 1 means the match is already the next
        // entry and needs no move.
        var         currentDegree = 0;
        while (true) {
            currentDegree++;
            // Links are matched only end to start, so an edge stored in the opposite direction is
            // never joined to the path.
            if (currentNode != null && beforeNode.Value.SecndIndex.Equals(currentNode.Value.FirstIndex)) {
                if (currentDegree > 1) {
                    edgeChain.Remove(currentNode);
                    // Moving the match directly after beforeNode keeps every unlinked entry,
                    // including those it skipped, behind it, so the continuing scan still sees
                    // them.
                    edgeChain.AddAfter(beforeNode, currentNode);
                }

                beforeNode    = currentNode;
                currentDegree = 0;
            }

            // The null check comes after the match test, so a one-entry chain, where currentNode
            // starts as null, ends on the first pass.
            if (currentNode == null)   break;
            currentNode = currentNode.Next;
        }
    }

    /// <summary>
    /// Counts how often each undirected edge appears among element outlines, treating each
    /// element's nodes as a closed cycle. Example: element [1,2,3] gives (1,2),(2,3),(1,3); a
    /// following element [2,4,3] turns (2,3) Black, while (1,2),(1,3),(2,4),(3,4) stay White. White
    /// thus marks edges used by exactly one element, and a third occurrence leaves Black unchanged.
    /// </summary>
    private static SortedDictionary<ISifIndex, Colours> InitializeOuterBoundaryColours(
        SifApi.Graph.Adjacency elementNodeConnectivity) {
        var edgeColour = new SortedDictionary<ISifIndex, Colours>();
        foreach (var nodeInElement in elementNodeConnectivity) {
            // Elements with two or fewer nodes have no enclosed outline and add no edges.
            if (nodeInElement.Value.Neighbours.Count <= 2) continue;
            for (var idx = 0; idx < nodeInElement.Value.Neighbours.Count; idx++) {
                var first = nodeInElement.Value.Neighbours[idx];
                // Defaults to the first node so the last node closes the cycle back to the start.
                var second = nodeInElement.Value.Neighbours[0];
                if (idx < nodeInElement.Value.Neighbours.Count - 1)
                    second = nodeInElement.Value.Neighbours[idx + 1];
                // Ordering the pair by size gives one key for both directions, so elements that
                // traverse the edge oppositely hit the same entry.
                var       firstIndex   = Math.Min(first, second);
                var       secondIndex  = Math.Max(first, second);
                ISifIndex edgeName     = SifIndexFactory.Create(firstIndex, secondIndex);
                if (!edgeColour.ContainsKey(edgeName))
                    edgeColour[edgeName] = Colours.White;
                else
                    edgeColour[edgeName] = Colours.Black;
            }
        }

        return edgeColour;
    }

    /// <summary>
    /// Decides each undirected edge once, the first time any element lists it. The edge is kept, in
    /// that element's direction, when UpdateList finds no other element on both of its end nodes.
    /// Later occurrences are skipped by colour, so each edge is stored at most once.
    /// </summary>
    private static LinkedList<ISifIndex> ConstructOuterBoundaryUnsorted(int secondNode, SifApi.Graph.Adjacency elementNodeConnectivity, SifApi.Graph.Adjacency nodeElementConnectivity) {
        var boundary = new LinkedList<ISifIndex>();
        // Each value is a one-slot array, so the colour can be changed through the reference
        // TryGetValue returns without writing to the dictionary again.
        var edgeColor = new SortedDictionary<ISifIndex, Colours[]>();
        foreach (var elementNodes in elementNodeConnectivity) {
            if (elementNodes.Value.Neighbours.Count <= 2) continue;
            for (var idx = 0; idx < elementNodes.Value.Neighbours.Count; idx++) {
                var first  = elementNodes.Value.Neighbours[idx];
                var second = elementNodes.Value.Neighbours[0];
                if (idx < elementNodes.Value.Neighbours.Count - 1) second = elementNodes.Value.Neighbours[idx + 1];
                var       firstIndex   = Math.Min(first, second);
                var       secondIndex  = Math.Max(first, second);
                ISifIndex edgeName     = SifIndexFactory.Create(firstIndex, secondIndex);
                if (!edgeColor.TryGetValue(edgeName, out var edgeColor1)) {
                    edgeColor1    = [Colours.Grey];
                    edgeColor.Add(edgeName, edgeColor1);
                }
                // Only a freshly added entry is still Grey here, because it is set to White or
                // Black just below.
                if (edgeColor1[0] != Colours.Grey) continue;
                if (UpdateList(edgeName, elementNodes.Key, nodeElementConnectivity)) {
                    var newBoundaryNode = new LinkedListNode<ISifIndex>(SifIndexFactory.Create(first, second));
                    // If several edges end at secondNode, the last one met ends up at the head.
                    if (second == secondNode)
                        boundary.AddFirst(newBoundaryNode);
                    else
                        boundary.AddLast(newBoundaryNode);
                    edgeColor1[0] = Colours.White;
                } else {
                    edgeColor1[0] = Colours.Black;
                }
            }
        }

        return boundary;
    }

    /// <summary>
    /// Looks up the elements attached to each end node and reports whether the edge lies on the
    /// boundary. Both end nodes must have entries in nodeElementConnectivity; otherwise an
    /// ApplicationException is thrown.
    /// </summary>
    private static bool UpdateList(ISifIndex edge, int elementNumber, SifApi.Graph.Adjacency nodeElementConnectivity) {
        if (!nodeElementConnectivity.TryGetValue(edge.FirstIndex,  out var edgeBegFeList) ||
            !nodeElementConnectivity.TryGetValue(edge.SecndIndex, out var edgeEndFeList))
            throw new ApplicationException("GraphAlgorithmsSparse.InitializeOuterBoundaryColours -- inconsistent data");
        // An end node with an empty element list makes the edge count as boundary without the
        // pairwise check.
        return (edgeBegFeList.Neighbours.Count <= 0 || edgeEndFeList.Neighbours.Count <= 0) || 
               UpdateColours(elementNumber, edgeBegFeList, edgeEndFeList);
    }

    /// <summary>
    /// Returns false as soon as an element other than elementNumber appears in both lists. Any such
    /// element counts as sharing the edge, even if it only contains the two nodes without joining
    /// them directly.
    /// </summary>
    private static bool UpdateColours(int elementNumber, SifApi.Graph.Vertex edgeBegFeList, SifApi.Graph.Vertex edgeEndFeList) {
        foreach (var element in edgeBegFeList.Neighbours) {
            if (elementNumber == element) continue;
            foreach (var matchingElement in edgeEndFeList.Neighbours) {
                if (element == matchingElement) return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Walks elements and edges in the same order and with the same key rule as
    /// InitializeOuterBoundaryColours, so every key looked up below exists in edgeColour. Each
    /// White edge is stored in the direction its element lists the nodes.
    /// </summary>
    private static LinkedList<ISifIndex> CreateOuterBoundaryChain(int secondNode, SifApi.Graph.Adjacency elementNodeConnectivity, SortedDictionary<ISifIndex, Colours> edgeColour) {
        var                  boundary = new LinkedList<ISifIndex>();
        LinkedListNode<ISifIndex>? boundaryEnd = null;
        foreach (var elementNodes in elementNodeConnectivity) {
            if (elementNodes.Value.Neighbours.Count <= 2) continue;
            for (var idx = 0; idx < elementNodes.Value.Neighbours.Count; idx++) {
                var first  = elementNodes.Value.Neighbours[idx];
                var second = elementNodes.Value.Neighbours[0];
                if (idx < elementNodes.Value.Neighbours.Count - 1) second = elementNodes.Value.Neighbours[idx + 1];
                var firstIndex  = Math.Min(first, second);
                var secondIndex = Math.Max(first, second);
                ISifIndex edgeName = SifIndexFactory.Create(firstIndex, secondIndex);
                if (edgeColour[edgeName] != Colours.White) continue;
                ISifIndex idxAdjacentNodes = SifIndexFactory.Create(first, second);
                // The first kept edge starts the list; boundaryEnd then tracks the most recently
                // inserted entry, and later entries go right after it.
                if (boundaryEnd == null) {
                    boundaryEnd = new LinkedListNode<ISifIndex>(idxAdjacentNodes);
                    boundary.AddFirst(boundaryEnd);
                }
                else {
                    var newBoundaryNode = new LinkedListNode<ISifIndex>(idxAdjacentNodes);
                    // An edge ending at secondNode goes to the head; because boundaryEnd still
                    // moves to it, the edges that follow are inserted right after that head entry.
                    if (newBoundaryNode.Value.SecndIndex == secondNode)
                        boundary.AddFirst(newBoundaryNode);
                    else
                        boundary.AddAfter(boundaryEnd, newBoundaryNode);
                    boundaryEnd = newBoundaryNode;
                }
            }
        }

        return boundary;
    }

    /// <summary>
    /// Appends every White edge after the previous one, which gives element enumeration order.
    /// </summary>
    private static LinkedList<ISifIndex> CreateOuterBoundaryChain(SifApi.Graph.Adjacency           elementNodeConnectivity,
                                                                  SortedDictionary<ISifIndex, Colours> edgeColour) {
        var                  boundary = new LinkedList<ISifIndex>();
        LinkedListNode<ISifIndex>? boundaryEnd = null;
        foreach (var elementNodes in elementNodeConnectivity) {
            if (elementNodes.Value.Neighbours.Count <= 2) continue;
            for (var idx = 0; idx < elementNodes.Value.Neighbours.Count; idx++) {
                var first  = elementNodes.Value.Neighbours[idx];
                var second = elementNodes.Value.Neighbours[0];
                if (idx < elementNodes.Value.Neighbours.Count - 1) second = elementNodes.Value.Neighbours[idx + 1];
                var       firstIndex   = Math.Min(first, second);
                var       secondIndex  = Math.Max(first, second);
                ISifIndex edgeName     = SifIndexFactory.Create(firstIndex, secondIndex);
                if (edgeColour[edgeName] != Colours.White) continue;
                ISifIndex idxAdjacentNodes = SifIndexFactory.Create(first, second);
                if (boundaryEnd == null) {
                    boundaryEnd = new LinkedListNode<ISifIndex>(idxAdjacentNodes);
                    boundary.AddFirst(boundaryEnd);
                }
                else {
                    var newBoundaryNode = new LinkedListNode<ISifIndex>(idxAdjacentNodes);
                    boundary.AddAfter(boundaryEnd, newBoundaryNode);
                    boundaryEnd = newBoundaryNode;
                }
            }
        }
        return boundary;
    }

    /// <summary>
    /// Breadth-first search that steps from a node to each of its elements and on to their nodes.
    /// marker must hold every node key of nodeElementConnectivity: only White nodes are searchable,
    /// while the rest count as already visited. Start nodes are level 0 but are not written to
    /// levels. levels[k] lists the nodes first reached at step k, and elementLevels[k] the elements
    /// through which they were reached. Returns true when visited and excluded nodes together
    /// number NumberOfVertices.
    /// </summary>
    public static bool BreadthFirstSearch(List<int> startNodes, SifApi.Graph.Adjacency elementNodeConnectivity,
                                          SifApi.Graph.Adjacency nodeElementConnectivity,
                                          SortedDictionary<int, Colours> marker,
                                          out SortedDictionary<int, List<int>> levels,
                                          out SortedDictionary<int, List<int>> elementLevels) {
        var vertexColour = new SortedDictionary<int, Colours>();
        var parentTable  = new SortedDictionary<int, int>();
        levels         = new SortedDictionary<int, List<int>>();
        elementLevels  = new SortedDictionary<int, List<int>>();
        var elementsInBreadthFirstSearch = new SortedSet<int>();
        var numberOfVisitedVertices      = 0;
        foreach (var vertex in nodeElementConnectivity) {
            if (marker[vertex.Key] == Colours.White) {
                vertexColour[vertex.Key] = Colours.White;
                parentTable[vertex.Key]  = 0;
            }
            else {
                vertexColour[vertex.Key] =  Colours.Black;
                numberOfVisitedVertices++;
            }
        }

        var queue = new Queue<int>();
        foreach (var startNode in startNodes) {
            // A non-White start node, whether excluded by marker or repeated in startNodes, is
            // neither queued nor counted again.
            if (vertexColour[startNode] != Colours.White) continue;
            vertexColour[startNode] = Colours.Grey;
            parentTable[startNode]  = 0;
            queue.Enqueue(startNode);
            numberOfVisitedVertices++;
        }

        while (queue.Count > 0) {
            var          u = queue.Peek(); // vertex in the queue that starts off BFS
            SifApi.Graph.Vertex? vertex;
            if (!nodeElementConnectivity.TryGetValue(u, out vertex)) continue; // skip - no elements connected to node
            // parentTable stores each node's level rather than a parent, so the nodes that u
            // discovers get one more than u.
            var newLevel = parentTable[u] + 1;
            // These lists are created for every node taken from the queue, so the deepest level
            // can end up as an empty list.
            if (!elementLevels.TryGetValue(newLevel, out var newElementLevel)) {
                newElementLevel = new List<int>();
                elementLevels.Add(newLevel, newElementLevel);
            }
            if (!levels.TryGetValue(newLevel, out var newLevelNodes)) {
                newLevelNodes = new List<int>();
                levels.Add(newLevel, newLevelNodes);
            }
            foreach (var v in vertex.Neighbours) {
                SifApi.Graph.Vertex? element;
                if (!elementNodeConnectivity.TryGetValue(v, out element))  continue; // skip - no nodes connected to this element 
                foreach (var w in element.Neighbours) {
                    if (vertexColour[w] != Colours.White) continue;
                    vertexColour[w] = Colours.Grey;
                    parentTable[w]  = newLevel;
                    newLevelNodes.Add(w);
                    queue.Enqueue(w);
                    numberOfVisitedVertices++;
                    // Each element is recorded only at the level where it first discovers a node;
                    // elements that discover nothing new are never recorded.
                    if (elementsInBreadthFirstSearch.Add(v))
                        newElementLevel.Add(v); // avoid duplicates
                }
            }

            // u was only peeked, so dequeuing now must return the same node; newly found nodes
            // were queued behind it.
            var destination = queue.Dequeue();
            if (u != destination)
                throw new ApplicationException("GraphAlgorithmsSparse.BreadthFirstSearch - inconsistent queue");
            vertexColour[u] = Colours.Black; // "used"
        }

        // Example: 10 nodes, 3 excluded by marker and 2 White start nodes give a count of 5 before
        // the loop, so 5 more nodes must be reached for true.
        return numberOfVisitedVertices == nodeElementConnectivity.NumberOfVertices;
    }

    /// <summary>
    /// Same search without element levels; a start node excluded by marker is still searched from.
    /// </summary>
    public static bool BreadthFirstSearch(List<int> startNodes, SifApi.Graph.Adjacency elementNodeConnectivity,
                                          SifApi.Graph.Adjacency nodeElementConnectivity,
                                          SortedDictionary<int, Colours> marker, out SortedDictionary<int, List<int>> levels) {
        var vertexColour = new SortedDictionary<int, Colours>();
        var parentTable  = new SortedDictionary<int, int>();
        levels = new SortedDictionary<int, List<int>>();
        var numberOfVisitedVertices = 0;
        foreach (var vertex in nodeElementConnectivity) {
            if (marker[vertex.Key] == Colours.White) {
                vertexColour[vertex.Key] = Colours.White;
                parentTable[vertex.Key]  = 0;
            }
            else {
                vertexColour[vertex.Key] =  Colours.Black;
                numberOfVisitedVertices++;
            }
        }

        var queue = new Queue<int>();
        foreach (var startNode in startNodes) {
            // A start node the marker already holds (counted above) still seeds the search.
            if (vertexColour[startNode] == Colours.Grey) continue;
            if (vertexColour[startNode] == Colours.White) numberOfVisitedVertices++;
            vertexColour[startNode] = Colours.Grey;
            parentTable[startNode]  = 0;
            queue.Enqueue(startNode);
        }

        // Level 0 is the given list itself.
        levels.Add(0, startNodes);
        while (queue.Count > 0) {
            var          u = queue.Peek(); // vertex in the queue that starts off BFS
            SifApi.Graph.Vertex? vertex;
            if (!nodeElementConnectivity.TryGetValue(u, out vertex)) continue; // skip - no elements connected to node
            var newLevel = parentTable[u] + 1;
            if (!levels.TryGetValue(newLevel, out var newLevelNodes)) {
                newLevelNodes = new List<int>();
                levels.Add(newLevel, newLevelNodes);
            }
            foreach (var v in vertex.Neighbours) {
                SifApi.Graph.Vertex? element;
                if (!elementNodeConnectivity.TryGetValue(v, out element))  continue; // skip - no nodes connected to this element 
                foreach (var w in element.Neighbours) {
                    if (vertexColour[w] != Colours.White) continue;
                    vertexColour[w] = Colours.Grey;
                    parentTable[w]  = newLevel;
                    newLevelNodes.Add(w);
                    queue.Enqueue(w);
                    numberOfVisitedVertices++;
                }
            }

            var destination = queue.Dequeue();
            if (u != destination)
                throw new ApplicationException("GraphAlgorithmsSparse.BreadthFirstSearch - inconsistent queue");
            vertexColour[u] = Colours.Black; // "used"
        }

        return numberOfVisitedVertices == nodeElementConnectivity.NumberOfVertices;
    }

    /// <summary>
    /// Every node is searchable here; levels[0] holds only startNode, and the result is true when
    /// the search reaches all NumberOfVertices nodes from it.
    /// </summary>
    public static bool BreadthFirstSearch(int startNode, SifApi.Graph.Adjacency elementNodeConnectivity,
                                          SifApi.Graph.Adjacency nodeElementConnectivity,
                                          out SortedDictionary<int, List<int>> levels) {
        var vertexColour = new SortedDictionary<int, Colours>();
        var parentTable  = new SortedDictionary<int, int>();
        levels = new SortedDictionary<int, List<int>>();
        foreach (var vertex in nodeElementConnectivity) {
            vertexColour[vertex.Key] = Colours.White;
            parentTable[vertex.Key]  = 0;
        }

        // The start node is counted here, since the loop never discovers it.
        var numberOfVisitedVertices = 1;
        // Indexer assignment adds startNode to the tables even when nodeElementConnectivity has no
        // entry for it; such a node is dropped at its first lookup, and the search ends after
        // level 0.
        vertexColour[startNode] = Colours.Grey;
        parentTable[startNode]  = 0;
        levels.Add(0, new List<int> { startNode });
        var queue = new Queue<int>();
        queue.Enqueue(startNode);
        while (queue.Count > 0) {
            var          u = queue.Peek(); // vertex in the queue that starts off BFS
            SifApi.Graph.Vertex? vertex;
            // This skip dequeues the node, so the loop moves on to the next entry.
            if (!nodeElementConnectivity.TryGetValue(u, out vertex)) { queue.Dequeue(); continue; } // skip - no elements connected to node
            var newLevel = parentTable[u] + 1;
            if (!levels.TryGetValue(newLevel, out var newLevelNodes))  {
                newLevelNodes = new List<int>();
                levels.Add(newLevel, newLevelNodes);
            }
            foreach (var v in vertex.Neighbours) {
                SifApi.Graph.Vertex? element;
                if (!elementNodeConnectivity.TryGetValue(v, out element))  continue; // skip - no nodes connected to this element
                foreach (var w in element.Neighbours) {
                    if (vertexColour[w] != Colours.White) continue;
                    vertexColour[w] = Colours.Grey;
                    parentTable[w]  = newLevel;
                    newLevelNodes.Add(w);
                    queue.Enqueue(w);
                    numberOfVisitedVertices++;
                }
            }

            var destination = queue.Dequeue();
            if (u != destination)
                throw new ApplicationException("GraphAlgorithmsSparse.BreadthFirstSearch - inconsistent queue");
            vertexColour[u] = Colours.Black; // "used"
        }

        return numberOfVisitedVertices == nodeElementConnectivity.NumberOfVertices;
    }

    public static void TopologicalSearch() {
    }

    /// <summary>
    /// Counts connected groups of nodes, two nodes being connected when some element contains both,
    /// using an explicit stack instead of recursion. colour[node] is 0 until the node is visited,
    /// then holds its discovery number, which is negated once the node is finished. count[element]
    /// starts at the element's Degree and drops by one each time one of its nodes is visited, so a
    /// value of zero lets the search skip that element without scanning its nodes.
    /// </summary>
    public static int DepthFirstSearchImplicit(SifApi.Graph.Adjacency elementNodeConnectivity,
                                               SifApi.Graph.Adjacency nodeElementConnectivity) {
        var numberOfNodes = nodeElementConnectivity.NumberOfVertices;
        var colour        = new SortedDictionary<int, int>();
        var count         = new SortedDictionary<int, int>();
        foreach (var member in elementNodeConnectivity) {
            count[member.Key] = member.Value.Degree;
        }

        foreach (var node in nodeElementConnectivity) {
            colour[node.Key] = 0;
        }

        var numberOfVisitedVertices = 0;
        var aStack                  = new Stack<SifApi.Graph.Vertex>();
        var primaryComponents = 0;
        foreach (var node in nodeElementConnectivity) {
            if (colour[node.Key] == 0) {
                // Each new root starts a separate group; its elements are decremented before the
                // visit, just as for nodes found during the visit.
                colour[node.Key] = ++numberOfVisitedVertices;
                foreach (var member in node.Value.Neighbours) {
                    count[member]--;
                }

                aStack.Push(node.Value);
                DepthFirstSearchVisitImplicit(ref numberOfVisitedVertices, aStack, elementNodeConnectivity,
                                              nodeElementConnectivity, count, colour);
                primaryComponents++;
            }

            // Once every node has a discovery number, no further group can start, so the remaining
            // nodes need not be checked.
            if (numberOfVisitedVertices >= numberOfNodes) break;
        }

        return primaryComponents;
    }

    /// <summary>
    /// The popped node looks for its first element that still has unvisited nodes and pushes itself
    /// back. It then pushes the first unvisited node of that element on top, so the child is
    /// explored before the parent resumes. A node is finished when none of its elements leads to an
    /// unvisited node.
    /// </summary>
    private static void DepthFirstSearchVisitImplicit(ref int numberOfVisitedVertices, Stack<SifApi.Graph.Vertex> aStack,
                                                      SifApi.Graph.Adjacency elementNodeConnectivity,
                                                      SifApi.Graph.Adjacency nodeElementConnectivity, SortedDictionary<int, int> count,
                                                      SortedDictionary<int, int> colour) {
        while (aStack.Count > 0) {
            var aVertex = aStack.Pop();
            var hasDescended = false;
            foreach (var aMember in aVertex.Neighbours) {
                if (count[aMember] <= 0) continue;
                aStack.Push(aVertex);
                SifApi.Graph.Vertex? vertex;
                if (!elementNodeConnectivity.TryGetValue(aMember, out vertex))  continue;
                foreach (var aDescendent  in vertex.Neighbours) {
                    if (colour[aDescendent] != 0) continue;
                    // A discovered node lacking an entry in nodeElementConnectivity still gets a
                    // number and counts as a descent, but it is not pushed, so it is never marked
                    // finished.
                    colour[aDescendent] = ++numberOfVisitedVertices;
                    SifApi.Graph.Vertex? member;
                    if (nodeElementConnectivity.TryGetValue(aDescendent, out member)) {
                        foreach (var c in member.Neighbours) {
                            count[c]--;
                        }
                        aStack.Push(member);
                    }
                    hasDescended = true;
                    break;
                }

                if (hasDescended) break;
            }

            // Negating keeps the discovery order readable as the absolute value while marking the
            // node finished.
            if (!hasDescended) colour[aVertex.Index] = -colour[aVertex.Index];
        }
    }

    /// <summary>
    /// Recursive depth-first search over the same node-element-node steps. colour is indexed
    /// directly by node number, so node keys must lie in 1..NumberOfVertices, and slot 0 is never
    /// used. The returned array holds each finished node's negated discovery number. parent
    /// receives, for each node, the node from which it was reached.
    /// </summary>
    public static int[] DepthFirstSearchClr(SifApi.Graph.Adjacency elementNodeConnectivity,
                                            SifApi.Graph.Adjacency nodeElementConnectivity) {
        var numberOfNodes = nodeElementConnectivity.NumberOfVertices;
        var numberOfVisitedVertices = 0;
        var colour        = new int[numberOfNodes + 1];
        var parent        = new int[numberOfNodes + 1];
        foreach (var v in nodeElementConnectivity) {
            // Any nonzero colour, positive or negative, means the node was already reached, so
            // each group is started only once.
            if (colour[v.Key] != 0) continue;
            DepthFirstSearchVisitClr(v.Value, ref numberOfVisitedVertices, elementNodeConnectivity,
                                     nodeElementConnectivity, colour, parent);
            if (numberOfVisitedVertices >= numberOfNodes) break;
        }

        return colour;
    }

    private static void DepthFirstSearchVisitClr(SifApi.Graph.Vertex    vertex, ref int numberOfVisitedVertices,
                                                 SifApi.Graph.Adjacency elementNodeConnectivity,
                                                 SifApi.Graph.Adjacency nodeElementConnectivity, int[] colour,
                                                 int[] parent) {
        // The discovery number is written on entry, before any recursion, so paths leading back to
        // this node stop at the colour check.
        colour[vertex.Index] = ++numberOfVisitedVertices;
        foreach (var w in vertex.Neighbours) {
            SifApi.Graph.Vertex? element;
            if (!elementNodeConnectivity.TryGetValue(w, out element)) continue; 
            foreach (var aDescendent in element.Neighbours) {
                if (colour[aDescendent] != 0) continue;
                parent[aDescendent] = vertex.Index;
                SifApi.Graph.Vertex? node;
                if (!nodeElementConnectivity.TryGetValue(aDescendent, out node)) continue;
                DepthFirstSearchVisitClr(node, ref numberOfVisitedVertices,
                                         elementNodeConnectivity, nodeElementConnectivity, colour, parent);
            }
        }

        // Negated once every path from this node is exhausted; recursion depth grows with the
        // longest chain of first discoveries.
        colour[vertex.Index] = -colour[vertex.Index];
    }

    /// <summary>
    /// Fills rowCounts for each position of the ordering, starting each at 1 and adding tree path
    /// lengths, and puts their sum in FactorSize. anOrdering.Parent must give each node a
    /// higher-numbered parent, with 0 for roots, as ComputeTheEliminationTree with a postorder
    /// leaves it. root is a union-find parent array, size holds the last column in which each row
    /// appeared, and pleft holds each row's previous leaf column.
    /// </summary>
    public static FactorCounts ComputeFactorCounts(ref Ordering anOrdering, ref AdjacencyStructure aFullGraph) {
        var returnData = new FactorCounts(anOrdering.NumberOfVertices);
        var size       = new int[anOrdering.NumberOfVertices + 1];
        var pleft      = new int[anOrdering.NumberOfVertices + 1];
        var root       = new int[anOrdering.NumberOfVertices + 1];
        var first      = new int[anOrdering.NumberOfVertices + 1];
        var level      = new int[anOrdering.NumberOfVertices + 1];
        var nchild     = new int[anOrdering.NumberOfVertices + 1];
        var numberOfNodes = anOrdering.NumberOfVertices;
        // Runs downward so a parent's level is known before its children's; a root gets level[0] +
        // 1, which is 1. Example: with Parent 1→2, 2→3, 3→0, nodes 1, 2 and 3 get levels 3, 2 and
        // 1.
        for (int iNode = numberOfNodes; iNode > 0; iNode--) {
            returnData.rowCounts[iNode] = 1;
            root[iNode]                 = iNode;
            level[iNode]                = level[anOrdering.Parent[iNode]] + 1;
            first[iNode]                = iNode;
        }

        // Going upward, first[p] becomes the smallest number among p and its descendants, which in
        // a postorder is the start of p's subtree; nchild counts children, with roots counted
        // under index 0.
        for (int iNode = 1; iNode < numberOfNodes + 1; iNode++) {
            var aParentNode = anOrdering.Parent[iNode];
            nchild[aParentNode]++;
            int q = first[iNode];
            if (q < first[aParentNode])
                first[aParentNode] = q;
        }

        for (int iNode = 1; iNode < numberOfNodes + 1; iNode++) {
            int flag        = 0;
            var aFirstNode  = first[iNode];
            var aPermutationInColumn = anOrdering.Permutation[iNode];
            var listOfNeighbours = aFullGraph.GetListOfNeighbours(aPermutationInColumn);
            if (listOfNeighbours.Count > 1) {
                foreach (var aNeighbour in listOfNeighbours) {
                    if (aNeighbour == aPermutationInColumn) continue;
                    var inverseNeighbour = anOrdering.InversePermutation[aNeighbour];
                    // Only neighbours eliminated after iNode matter: they are the rows of the
                    // entries below the diagonal in column iNode.
                    if (inverseNeighbour <= iNode) continue;
                    // iNode is a leaf for this row when the last column where the row appeared,
                    // size, lies before first[iNode], meaning the row has not appeared anywhere in
                    // iNode's subtree.
                    if (aFirstNode > size[inverseNeighbour]) {
                        var aPleft = pleft[inverseNeighbour];
                        if (aPleft  == 0) {
                            // For the row's first leaf, the whole path from iNode up to the row's
                            // own node is new. Example: with Parent 1→2→3 and an entry in row 3,
                            // column 1, row 3 gains level 3 minus level 1, which is 2, giving 3.
                            returnData.rowCounts[inverseNeighbour] += level[iNode] - level[inverseNeighbour];
                        }
                        else {
                            // Follows root from the previous leaf until reaching a node whose root
                            // entry is itself, pointing each visited entry two steps up on the
                            // way. That node is where the new leaf's path meets the part already
                            // counted, so only the levels below it are added.
                            var plow     = aPleft;
                            var pup      = root[plow];
                            var pnext    = root[pup];
                            while (pnext != pup) {
                                root[plow] = pnext;
                               	plow       = pnext;
                               	pup        = root[plow];
                               	pnext      = root[pup];
                            }

                            returnData.rowCounts[inverseNeighbour] += level[iNode] - level[pnext];
                        }

                        // The current column becomes the row's previous leaf for the next leaf
                        // test.
                        pleft[inverseNeighbour] = iNode;
                        flag                    = 1;
                    }

                    // Recorded for every entry, leaf or not, so later columns inside the same
                    // subtree fail the leaf test.
                    size[inverseNeighbour] = iNode;
                }
            }
            else {
                flag = 1;
            }
            // After column iNode is done, its set is merged into its parent's set, whether or not
            // it is a leaf of any row.
            var aParent = anOrdering.Parent[iNode];
            var rootPlusPleft = iNode;
            if (flag == 1 || nchild[iNode] >= 2) {
                rootPlusPleft = iNode;
            }
            // Until this line root[iNode] is iNode itself, which is what stops the set search
            // above at columns not yet merged.
            root[rootPlusPleft] = aParent;
        }

        // The total includes the diagonal, since each row count started at 1.
        returnData.FactorSize = 0;
        for (int iNode = 1; iNode < numberOfNodes + 1; iNode++) {
            returnData.FactorSize += returnData.rowCounts[iNode];
        }

        return returnData;
    }

    /// <summary>
    /// Composes the existing ordering with a postorder of positions. Example: if vertex 7 sits at
    /// position 3 and the postorder renumbers position 3 as 5, InversePermutation[7] becomes 5 and
    /// then Permutation[5] becomes 7.
    /// </summary>
    private static void UpdateOrderingWithPostOrder(ref Ordering anOrdering, ref int[] inversePostorder) {
        for (int iNode = 1; iNode < anOrdering.NumberOfVertices + 1; iNode++) {
            var otemp  = anOrdering.InversePermutation[iNode];
            anOrdering.InversePermutation[iNode] = inversePostorder[otemp];
        }

        // Permutation is rebuilt as the inverse only after every InversePermutation entry is
        // final.
        for (int iNode = 1; iNode < anOrdering.NumberOfVertices + 1; iNode++) {
            var pnode  = anOrdering.InversePermutation[iNode];
            anOrdering.Permutation[pnode] = iNode;
        }
    }

    /// <summary>
    /// Walks the tree stored in aBinaryRepresentation, where Permutation[x] is x's first child and
    /// InversePermutation[x] its next sibling, values below 1 meaning none. The walk starts at
    /// numberOfNodes and writes each node's postorder number into inversePostorder. parent is then
    /// renumbered so that parent[k] is the postorder number of the parent of the node numbered k,
    /// with 0 kept for roots; the sibling array serves as scratch for this.
    /// </summary>
    private static void PostOrderTheEliminationTree(int numberOfNodes, ref Ordering aBinaryRepresentation,
                                                    ref int[] inversePostorder, ref int[] parent) {
        var number    = numberOfNodes;
        var aStack    = new Stack<int>();
        var postcount = 0;
        while (true) {
            // Descends first-child links, pushing each node, until there is no child.
            while (number > 0) {
                aStack.Push(number);
                number = aBinaryRepresentation.Permutation[number];
            } while (number < 1 && aStack.Count > 0) {
                number                 = aStack.Pop();
                inversePostorder[number] = ++postcount;
                number                 = aBinaryRepresentation.InversePermutation[number];
            }

            if (number < 1) break;
        }

        // Indexed by old number and written by new number, so the result goes to scratch first
        // instead of overwriting parent while it is still read.
        for (int inode = 1; inode <= postcount; inode++) {
            number = inversePostorder[inode];
            var pnode = parent[inode];
            if (pnode >= 1) pnode = inversePostorder[pnode];
            aBinaryRepresentation.InversePermutation[number] = pnode;
        }

        for (int inode = 1; inode <= postcount; inode++) 
            parent[inode] = aBinaryRepresentation.InversePermutation[inode];
    }

    /// <summary>
    /// Converts Parent into first-child and next-sibling links. Nodes are taken from numberOfNodes
    /// - 1 downward and each new child is placed in front, so siblings end up in increasing order.
    /// Roots are chained as siblings after numberOfNodes, which is taken as the first root and is
    /// not examined.
    /// </summary>
    private static Ordering ComputeABinaryRepresentationOfTheEliminationTree(int numberOfNodes, ref int[] parent) {
        var returnData = new Ordering(numberOfNodes);
        var aNode      = numberOfNodes;
        for (int inode = numberOfNodes - 1; inode > 0; inode--) {
            var anchestor = parent[inode];
            // A root, with parent 0 or itself, is linked as the next sibling of the previous root.
            if (anchestor <= 0 || anchestor == inode) {
                returnData.InversePermutation[aNode] = inode;
                aNode                              = inode;
            }
            else {
                // Puts inode in front of the parent's current child list.
                returnData.InversePermutation[inode] = returnData.Permutation[anchestor];
                returnData.Permutation[anchestor]    = inode;
            }
        }

        return returnData;
    }

    /// <summary>
    /// Builds the elimination tree of the ordered graph: each neighbour at an earlier position j is
    /// joined to position i through j's topmost known ancestor. ancstr holds upward shortcuts,
    /// which are redirected to i along each walk so later walks stay short. Example: edges 1-3 and
    /// 2-3 give Parent[1] = Parent[2] = 3 at step 3; a later edge 1-4 walks from 1 through 3, finds
    /// nothing above 3, and sets Parent[3] = 4.
    /// </summary>
    private static void ComputeBasicEliminationTree(ref Ordering anOrdering, ref AdjacencyStructure aFullGraph, 
                                                    ref int[] ancstr) {
        // InversePermutation must be current before the loop maps each neighbour to its position.
        anOrdering.ComputeTheInversePermutation();
        anOrdering.AllocateParent();
        for (int i = 1; i <= anOrdering.NumberOfVertices; i++) {
            anOrdering.Parent[i] = 0;
            ancstr[i]            = 0;
            var columnIndex     = anOrdering.Permutation[i];
            var listOfNeighbours = aFullGraph.GetListOfNeighbours(columnIndex);
            foreach (var jd in listOfNeighbours) {
                var j = anOrdering.InversePermutation[jd];
                // Only earlier positions are joined, so every parent is numbered above its child.
                if (j >= i) continue; //  skip starting at j
                bool isNewEntry = true;
                //     Search upwards in tree until we reach a node already known to
                //     be an ancestor of row i.
                while (ancstr[j] > 0) {
                    // Reaching i means this subtree is already attached to i, so no new parent is
                    // set.
                    if (ancstr[j] == i) {
                        isNewEntry = false;
                        break;
                    }
                    if (ancstr[j] <= 0) continue;
                    var j_old = ancstr[j];
                    ancstr[j] = i;
                    j         = j_old;
                }

                if (!isNewEntry) continue;
                // j has no ancestor yet, so it is a root of the current forest and becomes a child
                // of i.
                anOrdering.Parent[j] = i;
                ancstr[j]            = i;
            }
        }
    }

    /// <summary>
    /// Fills anOrdering.Parent with the elimination tree and, when makePostorder is set, renumbers
    /// the tree and the ordering in postorder. With one vertex or none nothing is done. ancstr is
    /// reused, first as the ancestor shortcuts and then as the postorder numbering that
    /// UpdateOrderingWithPostOrder applies, so the steps must run in this order.
    /// </summary>
    public static void ComputeTheEliminationTree(ref Ordering anOrdering, 
                                                 ref AdjacencyStructure aFullGraph, 
                                                 bool makePostorder = true) {
        if (anOrdering.NumberOfVertices > 1) {
            var ancstr = new int[anOrdering.NumberOfVertices + 1];
            ComputeBasicEliminationTree(ref anOrdering, ref aFullGraph, ref ancstr);
            if (makePostorder) {
                var aBinaryRepresentation = ComputeABinaryRepresentationOfTheEliminationTree(anOrdering.NumberOfVertices,
                                                                                             ref anOrdering.Parent);
                // Parent is renumbered in place here, before the ordering itself is updated from
                // ancstr.
                PostOrderTheEliminationTree(anOrdering.NumberOfVertices, ref aBinaryRepresentation, ref ancstr,
                                            ref anOrdering.Parent);
                UpdateOrderingWithPostOrder(ref anOrdering, ref ancstr);
            }
        }
    }
}
