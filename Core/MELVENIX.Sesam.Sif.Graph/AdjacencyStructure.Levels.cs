using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Graph
{
    public partial class AdjacencyStructure
    {
        /// <summary>
        /// Rooted level structure of the graph: level 1 holds the root, level k + 1 the nodes first
        /// reached from level k. Keys are the level numbers; MaximalWidthOfLevelStructure is the size
        /// of the widest level.
        /// </summary>
        public AdjacencyStructure BuildRootedLevelStructure(int root)
        {
            var levels = new AdjacencyStructure();
            var visited = new HashSet<int> { root };
            var level = new List<int> { root };
            while (level.Count > 0)
            {
                levels._adjacencyStructureList.Add(levels._adjacencyStructureList.Count + 1, level);
                levels.NumberOfEntries += level.Count;
                if (level.Count > levels.MaximalWidthOfLevelStructure)
                    levels.MaximalWidthOfLevelStructure = level.Count;
                var next = new List<int>();
                foreach (var node in level)
                    foreach (var neighbour in GetListOfNeighbours(node))
                        if (visited.Add(neighbour))
                            next.Add(neighbour);
                level = next;
            }
            return levels;
        }
    }
}
