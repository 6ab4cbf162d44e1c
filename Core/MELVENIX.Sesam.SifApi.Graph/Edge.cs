/*
 * Holds an edge as two distinct vertex indices plus an identifier pair built from them. For
 * undirected edges the smaller index is always stored first, so that either argument order gives
 * the same pair; directed edges keep the order given. Equal indices throw ArgumentException in
 * both modes.
 */
using System;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.Graph;

public class Edge
{
    public Edge(int vertexIndexOne, int vertexIndexTwo, bool undirectedEdge = true)
    {
        if (undirectedEdge)
        {
            // For example, Edge(7, 2) stores VertexIndexOne 2 and VertexIndexTwo 7, so
            // Vertex.AddEdge builds the identifier (2, 7) for either order.
            if (vertexIndexOne < vertexIndexTwo)
            {
                VertexIndexOne = vertexIndexOne;
                VertexIndexTwo = vertexIndexTwo;
            }
            else if (vertexIndexOne > vertexIndexTwo)
            {
                VertexIndexOne = vertexIndexTwo;
                VertexIndexTwo = vertexIndexOne;
            }
            else
            {
                throw new ArgumentException("Edge -- 'Self edge' is not legal, Vertices must have different indices.");
            }

            this.EdgeIdentifier = new ComparablePair<int>(this.VertexIndexOne, this.VertexIndexTwo);
        }
        else
        {
            if (vertexIndexOne == vertexIndexTwo)
            {
                throw new ArgumentException("Edge -- 'Self edge' is not legal, Vertices must have different indices.");
            }

            VertexIndexOne = vertexIndexOne;
            VertexIndexTwo = vertexIndexTwo;
            this.EdgeIdentifier = new ComparablePair<int>(vertexIndexOne, vertexIndexTwo);
        }
    }

    public int VertexIndexOne { get; }

    /// <summary>
    /// Gets the vertex index two
    /// </summary>
    public int VertexIndexTwo { get; }

    public ComparablePair<int> EdgeIdentifier { get; }
}
