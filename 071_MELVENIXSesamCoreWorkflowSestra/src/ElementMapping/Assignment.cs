/*
 * Generic base class holding a value of type T. The Value getter returns default(T), and the
 * setter discards what it is given, so the private field is never read or written.
 */
using System.Numerics;
using System.Runtime.CompilerServices;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping;

public abstract class Assignment<T>
{
    private T value;

    public T Value
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => default;
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { }
    }
}
