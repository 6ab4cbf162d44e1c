namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Two lists of values that belong together, such as the real and the imaginary parts of a
/// result; the second list is null when there is only the first.
/// </summary>
public class PairList<T>
{
    public PairList(T[] listA, T[] listB = null)
    {
        ListA = listA;
        ListB = listB;
    }

    public T[] ListA { get; }

    public T[] ListB { get; }

    /// <summary>True when the second list is there (a complex result).</summary>
    public bool IsListBSet => ListB != null;
}
