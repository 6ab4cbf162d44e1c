/*
 * Reinterprets an inline-array struct as its element type to give a span or an element reference
 * over it; Buffer50 is such a struct of fifty inline elements. Callers must keep length and index
 * within that element count.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal static class InlineArrayTestHelpers
{
    internal static ReadOnlySpan<TElement> InlineArrayAsReadOnlySpan<TBuffer, TElement>
        (in TBuffer buffer, int length)
        => MemoryMarshal.CreateReadOnlySpan(
            ref Unsafe.As<TBuffer, TElement>(
                ref Unsafe.AsRef<TBuffer>(in buffer)), length);
    internal static ref TElement InlineArrayElementRef<TBuffer, TElement>
        (ref TBuffer buffer, int index)
        => ref Unsafe.Add(ref Unsafe.As<TBuffer, TElement>(ref buffer), index);
}

[System.Runtime.CompilerServices.InlineArray(50)]
[StructLayout(LayoutKind.Auto)]
internal struct Buffer50<T>
{
    private T _element0;
}
