/*
 * Joins two nodes as an edge carrying a thickness and adds itself to both nodes' Edges on
 * construction; length, mean thickness and area are derived from them.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Engineering;

/// <summary>
/// Represents an edge in the polygon with thickness information.
/// </summary>
public class PolygonEdge
{
    public int EdgeId { get; set; }
    public PolygonNode Node1 { get; set; }
    public PolygonNode Node2 { get; set; }
    public ContourThickness Thickness { get; set; }

    public PolygonEdge(int edgeId, PolygonNode node1, PolygonNode node2, ContourThickness thickness)
    {
        EdgeId = edgeId;
        Node1 = node1;
        Node2 = node2;
        Thickness = thickness;
        node1.Edges.Add(this);
        node2.Edges.Add(this);
    }

    public PolygonNode? GetOtherNode(PolygonNode node)
    {
        // Returns the opposite end, or null when the given node is neither end.
        if (node == Node1) return Node2;
        if (node == Node2) return Node1;
        return null;
    }

    public double GetLength()
    {
        return PointAlgorithms.Length(Node1.Point, Node2.Point);
    }

    public double GetAverageThickness()
    {
        return (Thickness.ThicknessAtBeg + Thickness.ThicknessAtEnd) / 2.0;
    }

    public double GetArea()
    {
        // Example: length 4 with thickness 2 at start and 6 at end gives 4 * 4 = 16.
        return GetLength() * GetAverageThickness();
    }
}
