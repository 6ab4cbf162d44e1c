using System.Threading;

namespace MELVENIX.Sesam.SifApi.Core;

/// <summary> Serves as a lock, for specific implementation doing things like disposing resources. </summary>
public class ControlInterlock : IControlInterlock
{
    /// <summary> False value. value is when class is not disposed. </summary>
    private const int DisposedFalse = 0;

    /// <summary> True value. value is when class is disposed. </summary>
    private const int DisposedTrue = 1;

    /// <summary>Stores whether the object has has been disposed of yet or not.</summary>
    private int _disposed;

    /// <summary>Create an instance with a cleared lock, i.e. an open lock.</summary>
    public ControlInterlock()
    {
        // A new interlock starts in the not-disposed state.
        SetInterlockFalse();
    }

    /// <summary>Set interlock as interlock is not disposed.</summary>
    public void SetInterlockFalse()
    {
        // An atomic write, so a reset is seen by every thread and the interlock can be armed
        // again.
        Interlocked.Exchange(ref _disposed, DisposedFalse);
    }

    /// <summary>
    /// Disposing initial condition. Returns true if already disposed.
    /// </summary>
    public bool SetInterlockTrue()
    {
        // Exchange returns the previous value. After a reset, only the first caller gets false, so
        // exactly one thread proceeds to dispose.
        return Interlocked.Exchange(ref _disposed, DisposedTrue) == DisposedTrue;
    }
}
