/*
 * Runs in-place, one-dimensional, double-precision real FFTs through the oneMKL DFTI native
 * interface. Each call validates the buffer, leases a committed descriptor for its length and runs
 * the native transform on the pinned array. The descriptor goes back to a shared thread-safe pool,
 * so later calls of the same length reuse it rather than creating and committing a new one.
 * Backward results are divided by N.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.RecTool.Fourier.MKL;

public static class RealFft
{
    /// <summary>
    /// Overwrites data with the spectrum as interleaved real and imaginary pairs, so the buffer
    /// needs room beyond the N real inputs.
    /// </summary>
    public static unsafe void ForwardReal(double[] data, int N)
    {
        ValidateBuffer(data, N);

        nint descriptor = LeaseDescriptor(N);
        try
        {
            // Pinning keeps the garbage collector from moving the array while native code writes
            // through the pointer.
            fixed (double* pData = data)
            {
                ThrowOnError(NativeMethods.DftiComputeForward(descriptor, pData));
            }
        }
        finally
        {
            // Runs even when the transform throws, so the descriptor goes back into the pool
            // rather than being lost.
            ReturnDescriptor(N, descriptor);
        }
    }

    public static unsafe void BackwardReal(double[] data, int N)
    {
        // Expects the interleaved spectrum layout that ForwardReal produces; the real result lands
        // in the first N doubles.
        ValidateBuffer(data, N);

        nint descriptor = LeaseDescriptor(N);
        try
        {
            fixed (double* pData = data)
            {
                ThrowOnError(NativeMethods.DftiComputeBackward(descriptor, pData));
            }

            // Scale so that ForwardReal followed by BackwardReal returns the
            // original input up to floating-point rounding.
            for (int i = 0; i < N; i++)
                data[i] /= N;
        }
        finally
        {
            ReturnDescriptor(N, descriptor);
        }
    }

    /// <summary>
    /// Maps each transform length to committed descriptors not currently leased; pooled descriptors
    /// are never freed here.
    /// </summary>
    private static readonly ConcurrentDictionary<int, ConcurrentBag<nint>> Descriptors = new();

    private static void ReturnDescriptor(int length, nint descriptor)
        => Descriptors.GetOrAdd(length, static _ => []).Add(descriptor);

    private static nint LeaseDescriptor(int length)
    {
        // TryTake removes the handle from the bag, so no other thread can use it until
        // ReturnDescriptor adds it back.
        if (Descriptors.GetOrAdd(length, static _ => []).TryTake(out nint descriptor))
            return descriptor;

        ThrowOnError(NativeMethods.DftiCreateDescriptor(
            out descriptor,
            NativeMethods.DftiDouble,
            NativeMethods.DftiReal,
            1,
            length));

        try
        {
            ThrowOnError(NativeMethods.DftiSetValue(
                descriptor,
                NativeMethods.DftiConjugateEvenStorage,
                NativeMethods.DftiComplexComplex));
            ThrowOnError(NativeMethods.DftiCommitDescriptor(descriptor));
            return descriptor;
        }
        catch
        {
            // A descriptor that failed to configure or commit is freed here and never pooled.
            NativeMethods.DftiFreeDescriptor(ref descriptor);
            throw;
        }
    }

    private static void ValidateBuffer(double[] data, int length)
    {
        ArgumentNullException.ThrowIfNull(data);
        if (length <= 0)
            throw new ArgumentOutOfRangeException(nameof(length), "The transform length must be positive.");

        // N/2+1 complex values are needed: N = 8 gives 5 pairs, 10 doubles; N = 7 gives 4 pairs, 8
        // doubles.
        int complexStorage = length + (length % 2 == 0 ? 2 : 1);
        if (data.Length < complexStorage)
        {
            throw new ArgumentException(
                "The buffer must contain N + 2 doubles for even N or N + 1 doubles for odd N.",
                nameof(data));
        }
    }

    private static void ThrowOnError(int status)
    {
        // Zero status is success; every other status becomes an exception carrying the raw code.
        if (status == 0)
            return;

        throw new InvalidOperationException($"oneMKL DFTI failed with status {status}.");
    }

    private static class NativeMethods
    {
        internal const int DftiReal = 33;
        internal const int DftiDouble = 36;
        internal const int DftiConjugateEvenStorage = 10;
        internal const int DftiComplexComplex = 39;

        [DllImport("mklfft.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int DftiCreateDescriptor(
            out nint descriptor,
            int precision,
            int domain,
            int dimension,
            long length);

        [DllImport("mklfft.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int DftiSetValue(
            nint descriptor,
            int configurationParameter,
            int value);

        [DllImport("mklfft.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int DftiCommitDescriptor(nint descriptor);

        [DllImport("mklfft.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe int DftiComputeForward(nint descriptor, double* data);

        [DllImport("mklfft.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe int DftiComputeBackward(nint descriptor, double* data);

        [DllImport("mklfft.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int DftiFreeDescriptor(ref nint descriptor);
    }
}
