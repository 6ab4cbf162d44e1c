/*
 * Computes six dot products of one shared vector x against six coefficient spans of the same
 * length, returning them through out parameters. Dot6 checks lengths, turns the requested Path
 * into a concrete kernel and dispatches to a scalar loop, a Vector256 kernel, a Vector512 kernel
 * or TensorPrimitives.Dot per row. The SIMD kernels load each block of x once and reuse it across
 * all six rows. They keep two accumulators per row, run a single-vector cleanup loop, sum
 * horizontally and finish with a scalar tail. Every public kernel checks lengths itself, so it can
 * also be called directly, and no state is shared between calls.
 */
using System;
using System.Numerics.Tensors;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Intrinsics;

namespace MELVENIX.Sesam.RecTool.Core;

public static class MultiDot6
{
    /// <summary>
    /// Selects the kernel for Dot6. ResolvePath passes any value other than Auto through unchanged,
    /// without checking whether the hardware accelerates that width.
    /// </summary>
    public enum Path
    {
        /// <summary>
        /// Replaced by a concrete kernel in ResolvePath, based on the runtime's
        /// hardware-acceleration flags.
        /// </summary>
        Auto,
        /// <summary>
        /// Also reached through Dot6's default branch by any value the switch does not name, such
        /// as an undefined integer cast to Path.
        /// </summary>
        Scalar,
        Vector256,
        Vector512,
        Tensor
    }

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    public static void Dot6(
        ReadOnlySpan<double> x,
        ReadOnlySpan<double> a0,
        ReadOnlySpan<double> a1,
        ReadOnlySpan<double> a2,
        ReadOnlySpan<double> a3,
        ReadOnlySpan<double> a4,
        ReadOnlySpan<double> a5,
        out double r0, out double r1, out double r2,
        out double r3, out double r4, out double r5,
        Path path = Path.Auto)
    {
        // Rejects mismatched spans before any kernel runs. Each kernel repeats this check because
        // it is also public.
        ValidateLengths(x.Length, a0, a1, a2, a3, a4, a5);

        // Auto never reaches the switch below, because it is resolved here into Vector256,
        // Vector512 or Scalar.
        var resolvedPath = ResolvePath(path);

        switch (resolvedPath)
        {
            case Path.Vector256:
                Dot6Vector256(x, a0, a1, a2, a3, a4, a5,
                    out r0, out r1, out r2, out r3, out r4, out r5);
                break;

            case Path.Vector512:
                Dot6Vector512(x, a0, a1, a2, a3, a4, a5,
                    out r0, out r1, out r2, out r3, out r4, out r5);
                break;

            case Path.Tensor:
                Dot6Tensor(x, a0, a1, a2, a3, a4, a5,
                    out r0, out r1, out r2, out r3, out r4, out r5);
                break;

            // Handles Path.Scalar and any undefined enum value.
            default:
                Dot6Scalar(x, a0, a1, a2, a3, a4, a5,
                    out r0, out r1, out r2, out r3, out r4, out r5);
                break;
        }
    }

    /// <summary>
    /// Lets callers see which kernel Auto would pick on the current machine without computing
    /// anything.
    /// </summary>
    public static Path ResolveAutoPath()
    {
        return ResolvePath(Path.Auto);
    }

    /// <summary>
    /// Explicit choices return at once. Auto is decided purely from the IsHardwareAccelerated
    /// properties, which are fixed for the process, so repeated calls give the same answer.
    /// </summary>
    private static Path ResolvePath(Path requested)
    {
        if (requested != Path.Auto)
            return requested;

        // Heuristic: prefer Vector256 if available, then Vector512, then scalar
        if (Vector256.IsHardwareAccelerated)
            return Path.Vector256;

        // Reached only when Vector256 is not accelerated, so Auto picks Vector512 only on such
        // hardware and never prefers it over Vector256.
        if (Vector512.IsHardwareAccelerated)
            return Path.Vector512;

        return Path.Scalar;
    }

    /// <summary>
    /// Reference kernel that walks i from 0 to n-1 once and updates all six sums per element. With
    /// n = 0 the loop never runs and every result is 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    public static void Dot6Scalar(
        ReadOnlySpan<double> x,
        ReadOnlySpan<double> a0,
        ReadOnlySpan<double> a1,
        ReadOnlySpan<double> a2,
        ReadOnlySpan<double> a3,
        ReadOnlySpan<double> a4,
        ReadOnlySpan<double> a5,
        out double r0, out double r1, out double r2,
        out double r3, out double r4, out double r5)
    {
        int n = x.Length;
        ValidateLengths(n, a0, a1, a2, a3, a4, a5);

        // Raw references skip per-element bounds checks. Indexing stays within the spans only
        // because ValidateLengths has ensured every span holds n elements.
        ref double rx = ref MemoryMarshal.GetReference(x);
        ref double rA0 = ref MemoryMarshal.GetReference(a0);
        ref double rA1 = ref MemoryMarshal.GetReference(a1);
        ref double rA2 = ref MemoryMarshal.GetReference(a2);
        ref double rA3 = ref MemoryMarshal.GetReference(a3);
        ref double rA4 = ref MemoryMarshal.GetReference(a4);
        ref double rA5 = ref MemoryMarshal.GetReference(a5);

        double s0 = 0, s1 = 0, s2 = 0, s3 = 0, s4 = 0, s5 = 0;

        for (int i = 0; i < n; i++)
        {
            // x[i] is read once and shared by all six products, so x is traversed a single time
            // instead of six.
            double xi = Unsafe.Add(ref rx, i);
            s0 += Unsafe.Add(ref rA0, i) * xi;
            s1 += Unsafe.Add(ref rA1, i) * xi;
            s2 += Unsafe.Add(ref rA2, i) * xi;
            s3 += Unsafe.Add(ref rA3, i) * xi;
            s4 += Unsafe.Add(ref rA4, i) * xi;
            s5 += Unsafe.Add(ref rA5, i) * xi;
        }

        r0 = s0; r1 = s1; r2 = s2;
        r3 = s3; r4 = s4; r5 = s5;
    }

    /// <summary>
    /// Makes six separate passes over x, one library dot product per row, instead of the fused
    /// single pass used by the other kernels.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    public static void Dot6Tensor(
        ReadOnlySpan<double> x,
        ReadOnlySpan<double> a0,
        ReadOnlySpan<double> a1,
        ReadOnlySpan<double> a2,
        ReadOnlySpan<double> a3,
        ReadOnlySpan<double> a4,
        ReadOnlySpan<double> a5,
        out double r0, out double r1, out double r2,
        out double r3, out double r4, out double r5)
    {
        ValidateLengths(x.Length, a0, a1, a2, a3, a4, a5);

        r0 = TensorPrimitives.Dot(a0, x);
        r1 = TensorPrimitives.Dot(a1, x);
        r2 = TensorPrimitives.Dot(a2, x);
        r3 = TensorPrimitives.Dot(a3, x);
        r4 = TensorPrimitives.Dot(a4, x);
        r5 = TensorPrimitives.Dot(a5, x);
    }

    /// <summary>
    /// Processes 4 doubles per Vector256. The main loop covers 8 elements per iteration, then a
    /// 4-wide loop runs, then a scalar tail handles what is left.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    public static void Dot6Vector256(
        ReadOnlySpan<double> x,
        ReadOnlySpan<double> a0,
        ReadOnlySpan<double> a1,
        ReadOnlySpan<double> a2,
        ReadOnlySpan<double> a3,
        ReadOnlySpan<double> a4,
        ReadOnlySpan<double> a5,
        out double r0, out double r1, out double r2,
        out double r3, out double r4, out double r5)
    {
        int n = x.Length;
        ValidateLengths(n, a0, a1, a2, a3, a4, a5);

        ref double rx = ref MemoryMarshal.GetReference(x);
        ref double rA0 = ref MemoryMarshal.GetReference(a0);
        ref double rA1 = ref MemoryMarshal.GetReference(a1);
        ref double rA2 = ref MemoryMarshal.GetReference(a2);
        ref double rA3 = ref MemoryMarshal.GetReference(a3);
        ref double rA4 = ref MemoryMarshal.GetReference(a4);
        ref double rA5 = ref MemoryMarshal.GetReference(a5);

        int i = 0;

        // Use 2x unrolled Vector256 (8 doubles per iteration) for better throughput
        Vector256<double> acc00 = Vector256<double>.Zero;
        // Two accumulators per row keep consecutive FMAs independent. The ?0 accumulators take
        // elements i..i+3 and the ?1 accumulators take i+4..i+7 of each 8-element block.
        Vector256<double> acc01 = Vector256<double>.Zero;
        Vector256<double> acc10 = Vector256<double>.Zero;
        Vector256<double> acc11 = Vector256<double>.Zero;
        Vector256<double> acc20 = Vector256<double>.Zero;
        Vector256<double> acc21 = Vector256<double>.Zero;
        Vector256<double> acc30 = Vector256<double>.Zero;
        Vector256<double> acc31 = Vector256<double>.Zero;
        Vector256<double> acc40 = Vector256<double>.Zero;
        Vector256<double> acc41 = Vector256<double>.Zero;
        Vector256<double> acc50 = Vector256<double>.Zero;
        Vector256<double> acc51 = Vector256<double>.Zero;

        // Negative when n < 8, in which case the loop is skipped. Example with n = 13: the loop
        // runs at i = 0 and stops at i = 8, since 8 > 5. The 4-wide loop (limit 9) runs at i = 8
        // and stops at 12, and the tail handles element 12.
        int vector2Limit = n - 8;

        for (; i <= vector2Limit; i += 8)
        {
            // xv0 and xv1 are loaded once and multiplied against all six rows, so x is read once
            // per block.
            Vector256<double> xv0 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rx, i));
            Vector256<double> xv1 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rx, i + 4));

            Vector256<double> v00 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rA0, i));
            Vector256<double> v01 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rA0, i + 4));
            Vector256<double> v10 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rA1, i));
            Vector256<double> v11 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rA1, i + 4));
            Vector256<double> v20 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rA2, i));
            Vector256<double> v21 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rA2, i + 4));
            Vector256<double> v30 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rA3, i));
            Vector256<double> v31 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rA3, i + 4));
            Vector256<double> v40 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rA4, i));
            Vector256<double> v41 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rA4, i + 4));
            Vector256<double> v50 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rA5, i));
            Vector256<double> v51 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rA5, i + 4));

            // FusedMultiplyAdd computes v*x + acc with a single rounding. Together with the
            // different summation order, this can make results differ in the last bits from
            // Dot6Scalar.
            acc00 = Vector256.FusedMultiplyAdd(v00, xv0, acc00);
            acc01 = Vector256.FusedMultiplyAdd(v01, xv1, acc01);
            acc10 = Vector256.FusedMultiplyAdd(v10, xv0, acc10);
            acc11 = Vector256.FusedMultiplyAdd(v11, xv1, acc11);
            acc20 = Vector256.FusedMultiplyAdd(v20, xv0, acc20);
            acc21 = Vector256.FusedMultiplyAdd(v21, xv1, acc21);
            acc30 = Vector256.FusedMultiplyAdd(v30, xv0, acc30);
            acc31 = Vector256.FusedMultiplyAdd(v31, xv1, acc31);
            acc40 = Vector256.FusedMultiplyAdd(v40, xv0, acc40);
            acc41 = Vector256.FusedMultiplyAdd(v41, xv1, acc41);
            acc50 = Vector256.FusedMultiplyAdd(v50, xv0, acc50);
            acc51 = Vector256.FusedMultiplyAdd(v51, xv1, acc51);
        }

        // Handle single vector remainder
        int vectorLimit = n - 4;
        for (; i <= vectorLimit; i += 4)
        {
            Vector256<double> xv = Vector256.LoadUnsafe(ref Unsafe.Add(ref rx, i));
            Vector256<double> v0 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rA0, i));
            Vector256<double> v1 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rA1, i));
            Vector256<double> v2 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rA2, i));
            Vector256<double> v3 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rA3, i));
            Vector256<double> v4 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rA4, i));
            Vector256<double> v5 = Vector256.LoadUnsafe(ref Unsafe.Add(ref rA5, i));

            // The leftover 4-element block adds only into the ?0 accumulators. The ?1 partners are
            // folded in when the sums are taken below.
            acc00 = Vector256.FusedMultiplyAdd(v0, xv, acc00);
            acc10 = Vector256.FusedMultiplyAdd(v1, xv, acc10);
            acc20 = Vector256.FusedMultiplyAdd(v2, xv, acc20);
            acc30 = Vector256.FusedMultiplyAdd(v3, xv, acc30);
            acc40 = Vector256.FusedMultiplyAdd(v4, xv, acc40);
            acc50 = Vector256.FusedMultiplyAdd(v5, xv, acc50);
        }

        // The two accumulators of a row are added lane-wise, then their 4 lanes are summed. This
        // must come before the scalar tail, which adds onto r0..r5.
        r0 = Vector256.Sum(acc00 + acc01);
        r1 = Vector256.Sum(acc10 + acc11);
        r2 = Vector256.Sum(acc20 + acc21);
        r3 = Vector256.Sum(acc30 + acc31);
        r4 = Vector256.Sum(acc40 + acc41);
        r5 = Vector256.Sum(acc50 + acc51);

        // Scalar remainder
        for (; i < n; i++)
        {
            // Handles the final n mod 4 elements (0 to 3) one at a time, continuing from the index
            // where the vector loops stopped.
            double xi = Unsafe.Add(ref rx, i);
            r0 += Unsafe.Add(ref rA0, i) * xi;
            r1 += Unsafe.Add(ref rA1, i) * xi;
            r2 += Unsafe.Add(ref rA2, i) * xi;
            r3 += Unsafe.Add(ref rA3, i) * xi;
            r4 += Unsafe.Add(ref rA4, i) * xi;
            r5 += Unsafe.Add(ref rA5, i) * xi;
        }
    }

    /// <summary>
    /// Same structure as Dot6Vector256, but with 8 doubles per Vector512: 16 elements per main
    /// iteration, an 8-wide cleanup loop and a scalar tail.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    public static void Dot6Vector512(
        ReadOnlySpan<double> x,
        ReadOnlySpan<double> a0,
        ReadOnlySpan<double> a1,
        ReadOnlySpan<double> a2,
        ReadOnlySpan<double> a3,
        ReadOnlySpan<double> a4,
        ReadOnlySpan<double> a5,
        out double r0, out double r1, out double r2,
        out double r3, out double r4, out double r5)
    {
        int n = x.Length;
        ValidateLengths(n, a0, a1, a2, a3, a4, a5);

        ref double rx = ref MemoryMarshal.GetReference(x);
        ref double rA0 = ref MemoryMarshal.GetReference(a0);
        ref double rA1 = ref MemoryMarshal.GetReference(a1);
        ref double rA2 = ref MemoryMarshal.GetReference(a2);
        ref double rA3 = ref MemoryMarshal.GetReference(a3);
        ref double rA4 = ref MemoryMarshal.GetReference(a4);
        ref double rA5 = ref MemoryMarshal.GetReference(a5);

        int i = 0;

        // Use 2x unrolled Vector512 (16 doubles per iteration)
        Vector512<double> acc00 = Vector512<double>.Zero;
        Vector512<double> acc01 = Vector512<double>.Zero;
        Vector512<double> acc10 = Vector512<double>.Zero;
        Vector512<double> acc11 = Vector512<double>.Zero;
        Vector512<double> acc20 = Vector512<double>.Zero;
        Vector512<double> acc21 = Vector512<double>.Zero;
        Vector512<double> acc30 = Vector512<double>.Zero;
        Vector512<double> acc31 = Vector512<double>.Zero;
        Vector512<double> acc40 = Vector512<double>.Zero;
        Vector512<double> acc41 = Vector512<double>.Zero;
        Vector512<double> acc50 = Vector512<double>.Zero;
        Vector512<double> acc51 = Vector512<double>.Zero;

        // Negative when n < 16, so the unrolled loop is skipped. Example with n = 13: this loop
        // never runs, the 8-wide loop (limit 5) covers elements 0 to 7, and the tail covers 8 to
        // 12.
        int vector2Limit = n - 16;

        for (; i <= vector2Limit; i += 16)
        {
            // xv0 covers i..i+7 and xv1 covers i+8..i+15, matching the ?0 and ?1 accumulators of
            // every row.
            Vector512<double> xv0 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rx, i));
            Vector512<double> xv1 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rx, i + 8));

            Vector512<double> v00 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rA0, i));
            Vector512<double> v01 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rA0, i + 8));
            Vector512<double> v10 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rA1, i));
            Vector512<double> v11 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rA1, i + 8));
            Vector512<double> v20 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rA2, i));
            Vector512<double> v21 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rA2, i + 8));
            Vector512<double> v30 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rA3, i));
            Vector512<double> v31 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rA3, i + 8));
            Vector512<double> v40 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rA4, i));
            Vector512<double> v41 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rA4, i + 8));
            Vector512<double> v50 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rA5, i));
            Vector512<double> v51 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rA5, i + 8));

            acc00 = Vector512.FusedMultiplyAdd(v00, xv0, acc00);
            acc01 = Vector512.FusedMultiplyAdd(v01, xv1, acc01);
            acc10 = Vector512.FusedMultiplyAdd(v10, xv0, acc10);
            acc11 = Vector512.FusedMultiplyAdd(v11, xv1, acc11);
            acc20 = Vector512.FusedMultiplyAdd(v20, xv0, acc20);
            acc21 = Vector512.FusedMultiplyAdd(v21, xv1, acc21);
            acc30 = Vector512.FusedMultiplyAdd(v30, xv0, acc30);
            acc31 = Vector512.FusedMultiplyAdd(v31, xv1, acc31);
            acc40 = Vector512.FusedMultiplyAdd(v40, xv0, acc40);
            acc41 = Vector512.FusedMultiplyAdd(v41, xv1, acc41);
            acc50 = Vector512.FusedMultiplyAdd(v50, xv0, acc50);
            acc51 = Vector512.FusedMultiplyAdd(v51, xv1, acc51);
        }

        // Handle single vector remainder
        int vectorLimit = n - 8;
        // Runs at most once. After the 16-wide loop, fewer than 16 elements remain, so only one
        // full 8-wide block can fit.
        for (; i <= vectorLimit; i += 8)
        {
            Vector512<double> xv = Vector512.LoadUnsafe(ref Unsafe.Add(ref rx, i));
            Vector512<double> v0 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rA0, i));
            Vector512<double> v1 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rA1, i));
            Vector512<double> v2 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rA2, i));
            Vector512<double> v3 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rA3, i));
            Vector512<double> v4 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rA4, i));
            Vector512<double> v5 = Vector512.LoadUnsafe(ref Unsafe.Add(ref rA5, i));

            acc00 = Vector512.FusedMultiplyAdd(v0, xv, acc00);
            acc10 = Vector512.FusedMultiplyAdd(v1, xv, acc10);
            acc20 = Vector512.FusedMultiplyAdd(v2, xv, acc20);
            acc30 = Vector512.FusedMultiplyAdd(v3, xv, acc30);
            acc40 = Vector512.FusedMultiplyAdd(v4, xv, acc40);
            acc50 = Vector512.FusedMultiplyAdd(v5, xv, acc50);
        }

        // Combines each row's pair of accumulators and sums their 8 lanes before the scalar tail
        // adds the last n mod 8 elements.
        r0 = Vector512.Sum(acc00 + acc01);
        r1 = Vector512.Sum(acc10 + acc11);
        r2 = Vector512.Sum(acc20 + acc21);
        r3 = Vector512.Sum(acc30 + acc31);
        r4 = Vector512.Sum(acc40 + acc41);
        r5 = Vector512.Sum(acc50 + acc51);

        // Scalar remainder
        for (; i < n; i++)
        {
            double xi = Unsafe.Add(ref rx, i);
            r0 += Unsafe.Add(ref rA0, i) * xi;
            r1 += Unsafe.Add(ref rA1, i) * xi;
            r2 += Unsafe.Add(ref rA2, i) * xi;
            r3 += Unsafe.Add(ref rA3, i) * xi;
            r4 += Unsafe.Add(ref rA4, i) * xi;
            r5 += Unsafe.Add(ref rA5, i) * xi;
        }
    }

    /// <summary>
    /// Compares the six coefficient spans against n, which callers pass as x.Length. Empty spans
    /// pass as long as all lengths are zero. On any mismatch it throws an ArgumentException that
    /// does not say which span differed.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static void ValidateLengths(int n,
        ReadOnlySpan<double> a0, ReadOnlySpan<double> a1, ReadOnlySpan<double> a2,
        ReadOnlySpan<double> a3, ReadOnlySpan<double> a4, ReadOnlySpan<double> a5)
    {
        if (a0.Length != n || a1.Length != n || a2.Length != n ||
            a3.Length != n || a4.Length != n || a5.Length != n)
        {
            throw new ArgumentException("All spans must have the same length.");
        }
    }
}
