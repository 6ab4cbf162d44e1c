namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Two values that belong together, such as the real and the imaginary part of one result
/// component; the single-value form of PairList.
/// </summary>
public class Pair<T>
{
    public Pair(T first, T second)
    {
        First = first;
        Second = second;
    }

    public T First { get; }

    public T Second { get; }
}
