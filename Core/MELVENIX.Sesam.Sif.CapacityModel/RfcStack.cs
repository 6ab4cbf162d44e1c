using System.Collections;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Class for handling of the rainflow counting peak and valley stack
/// </summary>
/// <typeparam name="T"> The type of the component </typeparam>
public class RfcStack<T> : IRfcStack<T>, IEnumerable<T>
{
    private readonly List<T> _stack;

    /// <summary>
    /// Default constructor
    /// </summary>
    public RfcStack()
    {
        _stack = new List<T>();
    }

    /// <summary>
    /// Peek the last four entries on the stack without removing them.
    /// </summary>
    /// <param name="x1"> The fourth last entry. </param>
    /// <param name="x2"> The third last entry. </param>
    /// <param name="x3"> The second last entry. </param>
    /// <param name="x4"> The last entry. </param>
    public void Peek(out T x1, out T x2, out T x3, out T x4)
    {
        var cnt = _stack.Count;
        if (cnt > 3)
        {
            // x1 to x4 run from oldest to newest, so x4 is always the top entry.
            x4 = _stack[cnt - 1];
            x3 = _stack[cnt - 2];
            x2 = _stack[cnt - 3];
            x1 = _stack[cnt - 4];
            return;
        }
        // At least four entries are needed; fewer throws instead of returning defaults.
        throw new ApplicationException("RfcStack<T>.Peek -- Less than 4 entries in the stack.");
    }

    /// <summary>
    /// Peek the last three entries on the stack without removing them.
    /// </summary>
    /// <param name="x2"> The third last entry. </param>
    /// <param name="x3"> The second last entry. </param>
    /// <param name="x4"> The last entry. </param>
    public void PeekThree(out T x2, out T x3, out T x4)
    {
        var cnt = _stack.Count;
        if (cnt > 2)
        {
            x4 = _stack[cnt - 1];
            x3 = _stack[cnt - 2];
            x2 = _stack[cnt - 3];
            return;
        }
        // This message names Peek even though it comes from PeekThree.
        throw new ApplicationException("RfcStack<T>.Peek -- Less than 3 entries in the stack.");
    }

    /// <summary>
    /// Peek the last two entries on the stack without removing them.
    /// </summary>
    /// <param name="x3"> The second last entry. </param>
    /// <param name="x4"> The last entry. </param>
    public void PeekTwo(out T x3, out T x4)
    {
        var cnt = _stack.Count;
        if (cnt > 1)
        {
            x4 = _stack[cnt - 1];
            x3 = _stack[cnt - 2];
            return;
        }
        throw new ApplicationException("RfcStack<T>.PeekTwo -- Less than 2 entries in the stack.");
    }

    /// <summary>
    /// Peek the last entry on the stack without removing it.
    /// </summary>
    /// <param name="x4"> The last entry. </param>
    public void PeekLast(out T x4)
    {
        var cnt = _stack.Count;
        if (cnt > 0)
        {
            x4 = _stack[cnt - 1];
            return;
        }
        throw new ApplicationException("RfcStack<T>.PeekLast -- Less than 1 entry in the stack.");
    }
    
    /// <summary>
    /// Peek the first entry on the stack by the index out.
    /// </summary>
    /// <param name="x4"> The first return entry. </param>
    public void PeekFirst(out T x4)
    {
        if (_stack.Count > 0)
        {
            // Index 0 is the bottom of the stack, meaning the oldest entry still held.
            x4 = _stack[0];
            return;
        }
        throw new ApplicationException("RfcStack<T>.PeekFirst -- Less than 1 entry in the stack.");
    }

    /// <summary>
    /// Remove the third last and second last entries on the stack
    /// </summary>
    public void Pop()
    {
        var cnt = _stack.Count;
        if (cnt > 2)
        {
            // Removing the third- and second-last entries leaves the top entry in place; for
            // example, [a, b, c, d] becomes [a, d].
            _stack.RemoveRange(cnt - 3, 2);
            return;
        }
        throw new ApplicationException("RfcStack<T>.Pop -- Less than 3 entries in the stack.");
    }

    /// <summary>
    /// Remove the first entry on the stack
    /// </summary>
    public void PopFirst()
    {
        if (_stack.Count > 0)
        {
            // Removing from the front shifts every remaining entry, so the cost grows with the
            // stack size.
            _stack.RemoveRange(0, 1);
            return;
        }
        throw new ApplicationException("RfcStack<T>.PopFirst -- Zero entries in the stack.");
    }
    
    /// <summary>
    /// Remove the last entry on the stack
    /// </summary>
    public void PopLast()
    {
        var cnt = _stack.Count;
        if (cnt > 0)
        {
            _stack.RemoveRange(cnt - 1, 1);
            return;
        }
        throw new ApplicationException("RfcStack<T>.Pop -- Zero entries in the stack.");
    }
    
    /// <summary>
    /// Remove the second last entry on the stack
    /// </summary>
    public void PopNextToLast()
    {
        var cnt = _stack.Count;
        if (cnt > 1)
        {
            // For example, [a, b, c] becomes [a, c].
            _stack.RemoveRange(cnt - 2, 1);
            return;
        }
        throw new ApplicationException("RfcStack<T>.Pop -- One entry in the stack.");
    }

    /// <summary>
    /// Push one entry onto the stack
    /// </summary>
    /// <param name="entry"> The entry to be pushed onto the stack </param>
    public void Push(T entry)
    {
        _stack.Add(entry);
    }

    /// <summary>
    /// Returns the number of entries on the stack
    /// </summary>
    /// <returns> The number of entries on the stack </returns>
    public int Count()
    {
        return _stack.Count;
    }

    /// <summary>
    /// Clears the entries on the stack
    /// </summary>
    public void Clear()
    {
        _stack.Clear();
    }

    /// <summary>
    /// Convert the stack to a list.
    /// </summary>
    /// <returns> Returns a list with the elements of the stack. </returns>
    public List<T> ToList()
    {
        // This returns the internal list itself, not a copy, so changes to the result change the
        // stack.
        return _stack;
    }

    /// <summary>
    /// Enumerator
    /// </summary>
    /// <returns> Return enumerator of type T</returns>
    public IEnumerator<T> GetEnumerator()
    {
        // Changing the stack while enumerating makes the List enumerator throw.
        return _stack.GetEnumerator();
    }

    /// <summary>
    /// Enumerator
    /// </summary>
    /// <returns> Return enumerator of type T</returns>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
