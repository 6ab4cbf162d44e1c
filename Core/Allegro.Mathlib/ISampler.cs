namespace Allegro.Mathlib;

/// <summary>
/// A uniform sampling of a uniform random distribution space.
/// </summary>
public interface ISampler
{
    void BeginSampling();

    /// <summary>
    /// The non-generic form yields one value per draw.
    /// </summary>
    double NextSample();

    double[] NextSamples( int n );

    bool More
    {
        get;
    }
}

/// <summary>
/// A uniform, random sampling of a uniform random distribution space, comples example is
/// Latin Hypercube sampling.
/// </summary>
public interface ISampler<T>
{
    void BeginSampling();

    T NextSample();

    T[] NextSamples( int n );

    /// <summary>
    /// Implementations may report true forever, as Latin hypercube sampling does.
    /// </summary>
    bool More
    {
        get;
    }
}
