/*
 * Pairs a degree with the vertex indices that have it; Adjacency.MaximalDegree builds one through
 * the factory and caches it.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Graph;

public static class VerticesOfEqualDegreeFactory
{
    public static IVerticesOfEqualDegree Create(int degree, List<int> vertices)
    {
        return new VerticesOfEqualDegree(degree, vertices);
    }
}

public class VerticesOfEqualDegree : IVerticesOfEqualDegree
{
    public VerticesOfEqualDegree(int degree, List<int> vertices)
    {
        Degree = degree;
        // The caller's list is kept by reference, not copied.
        Vertices = vertices;
    }

    public int Degree { get; }

    public List<int> Vertices { get; }
}

public interface IVerticesOfEqualDegree
{
    int Degree { get; }
    List<int> Vertices { get; }
}
