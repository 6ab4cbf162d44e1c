using System.Collections;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Class for testing of correct handling of zero stacks
/// </summary>
public class IsEnumerable : IEnumerable
{
    private readonly List<int> _stack;
    
    /// <summary>
    /// Constructor
    /// </summary>
    public IsEnumerable()
    {
        // The list starts empty, so enumerating a new instance yields nothing.
        _stack = new List<int>();
    }

    /// <summary>
    /// Add entry to the list
    /// </summary>
    /// <param name="i"> Entry to be addded </param>
    public void Add(int i)
    {
        _stack.Add(i);
    }

    /// <summary>
    /// Return the elements of the list
    /// </summary>
    /// <returns> A list of elements of type IEnumerator </returns>
    public IEnumerator GetEnumerator()
    {
        // The non-generic enumerator boxes each int it yields.
        return _stack.GetEnumerator();
    }
}
