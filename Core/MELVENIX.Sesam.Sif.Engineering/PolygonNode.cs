/*
 * Holds a graph vertex with its point and incident edges, so neighbors are found by asking each
 * edge for its other node.
 */
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.Sif.Engineering
{
    public class PolygonNode
    {
        public Point Point { get; set; }
        public int NodeId { get; set; }
        public List<PolygonEdge> Edges { get; set; }
        
        public PolygonNode(int nodeId, Point point)
        {
            NodeId = nodeId;
            Point = point;
            Edges = new List<PolygonEdge>();
        }

        public IEnumerable<PolygonNode> GetNeighbors()
        {
            // The query is deferred, so it reflects Edges at enumeration time; nulls from
            // GetOtherNode are dropped.
            return Edges.Select(e => e.GetOtherNode(this)).Where(n => n != null);
        }
    }
}
