using System;
using System.Numerics;
using System.Numerics.Tensors;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.RecTool.Core;

    /// <summary>
    /// Span kernels that take an explicit count. None of them compare count with span lengths, so
    /// every span must hold at least count elements. Otherwise the unchecked loads and stores reach
    /// past the end of the span.
    /// </summary>
    public static class TensorUtilities
    {
        #region ComplexMultiply (in-place)

        /// <summary>
        /// Performs in-place complex multiplication of b by a.
        /// Real and imaginary parts are held in separate arrays.
        /// </summary>
        /// <param name="aReal">Real parts of first array.</param>
        /// <param name="aImag">Imaginary parts of first array.</param>
        /// <param name="bReal">Real parts of second array (modified in-place).</param>
        /// <param name="bImag">Imaginary parts of second array (modified in-place).</param>
        /// <param name="count">Number of complex values to multiply.</param>
        [MethodImpl(MethodImplOptions.AggressiveOptimization)]
        public static void ComplexMultiply(
            ReadOnlySpan<double> aReal,
            ReadOnlySpan<double> aImag,
            Span<double> bReal,
            Span<double> bImag,
            int count)
        {
            // References taken here bypass bounds checks. The count argument is the only limit on
            // how far the loops go.
            ref double rAReal = ref MemoryMarshal.GetReference(aReal);
            ref double rAImag = ref MemoryMarshal.GetReference(aImag);
            ref double rBReal = ref MemoryMarshal.GetReference(bReal);
            ref double rBImag = ref MemoryMarshal.GetReference(bImag);

            int i = 0;

            // Complex multiply: (a_r + i*a_i) * (b_r + i*b_i) = (a_r*b_r - a_i*b_i) + i*(a_r*b_i + a_i*b_r)
            if (Vector.IsHardwareAccelerated)
            {
                int vectorSize = Vector<double>.Count;

                // For example, with count = 10 and Vector<double>.Count = 4, vectors cover 0 to 7
                // and the scalar loop covers 8 and 9.
                for (; i <= count - vectorSize; i += vectorSize)
                {
                    var ar = Vector.LoadUnsafe(ref Unsafe.Add(ref rAReal, i));
                    var ai = Vector.LoadUnsafe(ref Unsafe.Add(ref rAImag, i));
                    // All four inputs are loaded before b is stored. That keeps the in-place
                    // update correct within one block, even where b also serves as a.
                    var br = Vector.LoadUnsafe(ref Unsafe.Add(ref rBReal, i));
                    var bi = Vector.LoadUnsafe(ref Unsafe.Add(ref rBImag, i));

                    // Real: ar*br - ai*bi
                    // Imag: ar*bi + ai*br
                    var resultReal = Vector.FusedMultiplyAdd(ar, br, -Vector.Multiply(ai, bi));
                    var resultImag = Vector.FusedMultiplyAdd(ar, bi, Vector.Multiply(ai, br));

                    Vector.StoreUnsafe(resultReal, ref Unsafe.Add(ref rBReal, i));
                    Vector.StoreUnsafe(resultImag, ref Unsafe.Add(ref rBImag, i));
                }
            }

            // Scalar remainder
            for (; i < count; i++)
            {
                double ar = Unsafe.Add(ref rAReal, i);
                double ai = Unsafe.Add(ref rAImag, i);
                // br and bi are read before either is written, because the real part is written
                // first and the imaginary part still needs the old br.
                double br = Unsafe.Add(ref rBReal, i);
                double bi = Unsafe.Add(ref rBImag, i);

                Unsafe.Add(ref rBReal, i) = ar * br - ai * bi;
                Unsafe.Add(ref rBImag, i) = ar * bi + ai * br;
            }
        }

        #endregion

        #region Scalar Multiplication

        /// <summary>
        /// Multiplies all complex elements by a real scalar.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveOptimization)]
        public static void ScalarMultiply(
            this ReadOnlySpan<Complex> source,
            double scalar,
            Span<Complex> destination,
            int count)
        {
            // Complex is stored as a real and imaginary pair of doubles, so the same scaling
            // applies to both halves. Reinterpreting the data as doubles lets one vector multiply
            // cover whole values.
            var sourceAsDouble = MemoryMarshal.Cast<Complex, double>(source);
            var destAsDouble = MemoryMarshal.Cast<Complex, double>(destination);

            ref double rSource = ref MemoryMarshal.GetReference(sourceAsDouble);
            ref double rDest = ref MemoryMarshal.GetReference(destAsDouble);
            // count = 3 gives 6 doubles. If count is greater than int.MaxValue / 2, the doubling
            // overflows.
            int total = count * 2; // Interleaved real/imag

            int i = 0;

            if (Vector.IsHardwareAccelerated)
            {
                int vectorSize = Vector<double>.Count;

                // total is even, so a vector width of 4 or 8 never leaves half a complex value for
                // the tail. For example, count = 3 with width 4 sends 4 doubles through the vector
                // loop and 2 through the scalar loop.
                for (; i <= total - vectorSize; i += vectorSize)
                {
                    var v = Vector.LoadUnsafe(ref Unsafe.Add(ref rSource, i));
                    var result = Vector.Multiply(v, scalar);
                    Vector.StoreUnsafe(result, ref Unsafe.Add(ref rDest, i));
                }
            }

            for (; i < total; i++)
            {
                Unsafe.Add(ref rDest, i) = Unsafe.Add(ref rSource, i) * scalar;
            }
        }
        #endregion

        #region Interpolation (Lerp)

        /// <summary>
        /// Linear interpolation between two spans, element by element:
        /// interpolants[i] = a[i] + weightb[i] * (b[i] - a[i]).
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveOptimization)]
        public static void LinearInterpolation(
            ReadOnlySpan<double> a,
            ReadOnlySpan<double> b,
            ReadOnlySpan<double> weightb,
            Span<double> interpolants,
            int count)
        {
            // weightb and interpolants must both hold at least count elements. Weights are not
            // clamped, so values outside 0 to 1 extrapolate.
            ref double rA = ref MemoryMarshal.GetReference(a);
            ref double rB = ref MemoryMarshal.GetReference(b);
            ref double rWeight = ref MemoryMarshal.GetReference(weightb);
            ref double rResult = ref MemoryMarshal.GetReference(interpolants);

            int i = 0;

            // Lerp: a + (b - a) * weightb = a + weightb*b - weightb*a
            // Using FMA: weightb * (b - a) + a = fma(weightb, (b-a), a)
            if (Vector.IsHardwareAccelerated)
            {
                int vectorSize = Vector<double>.Count;

                for (; i <= count - vectorSize; i += vectorSize)
                {
                    var va = Vector.LoadUnsafe(ref Unsafe.Add(ref rA, i));
                    var vb = Vector.LoadUnsafe(ref Unsafe.Add(ref rB, i));
                    var vw = Vector.LoadUnsafe(ref Unsafe.Add(ref rWeight, i));

                    // weightb * (b - a) + a
                    var diff = Vector.Subtract(vb, va);
                    // Fused as weightb * (b - a) + a. A weight of 0 returns a exactly, while a
                    // weight of 1 gives a + (b - a), which can differ from b by rounding.
                    var result = Vector.FusedMultiplyAdd(vw, diff, va);

                    Vector.StoreUnsafe(result, ref Unsafe.Add(ref rResult, i));
                }
            }

            for (; i < count; i++)
            {
                double ai = Unsafe.Add(ref rA, i);
                double bi = Unsafe.Add(ref rB, i);
                // The scalar tail is not fused. For count = 5 with width 4, element 4 can
                // therefore round differently from elements 0 to 3.
                Unsafe.Add(ref rResult, i) = ai + (bi - ai) * Unsafe.Add(ref rWeight, i);
            }
        }
        #endregion
    }
