/*
 * Collects data items of type T, each stored together with a parameter vector.
 */
namespace Allegro.Mathlib;

public interface IParametricResultset<T>
{
    void AddData( double[] p, T data );

    int Length
    {
        get;
    }

    double[][] Parameters
    {
        get;
    }

    T[] Data
    {
        get;
    }
}
