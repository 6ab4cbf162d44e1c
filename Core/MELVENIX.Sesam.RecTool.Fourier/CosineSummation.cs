/*
 * Evaluates a sum of phase-shifted waves at one time instant. ComputeSinCosPhaseShiftFactors runs
 * first: for each component it fills the sine and cosine buffers for the argument 2π·f·t − φ.
 * Evaluate then combines those buffers with the real and imaginary component amplitudes. The only
 * shared state is a per-thread scratch array that holds the arguments between the multiply,
 * subtract and trigonometric steps.
 */
using MELVENIX.Sesam.RecTool.Commons;
using MELVENIX.Sesam.RecTool.Core;
using System;
using System.Numerics.Tensors;
using System.Runtime.CompilerServices;

namespace MELVENIX.Sesam.RecTool.Fourier
{
    public class CosineSummation
    {
        /// <summary>
        /// ThreadStatic gives each thread its own scratch array, so parallel callers do not
        /// overwrite each other's arguments. On one thread the array is reused from call to call.
        /// </summary>
        [ThreadStatic]
        private static double[]? argBuffer;

        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static double Evaluate(
            ReadOnlySpan<double> componentsReal,
            ReadOnlySpan<double> componentsImag,
            ReadOnlySpan<double> sinBuffer,
            ReadOnlySpan<double> cosBuffer,
            int numberOfWaveComponents)
        {
            // This is the real part of Σ (Re + i·Im)(cos + i·sin), that is Re·cos − Im·sin summed
            // over components. Example: Re=2, Im=1, cos=0.5, sin=1 gives 1 − 1 = 0.
            // TensorPrimitives.Dot throws when the paired spans differ in length.
            return TensorPrimitives.Dot(componentsReal, cosBuffer) - TensorPrimitives.Dot(componentsImag, sinBuffer);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static void ComputeSinCosPhaseShiftFactors(
            double time,
            ReadOnlySpan<double> waveComponentFrequencies,
            int numberOfWaveComponents,
            ReadOnlySpan<double> phaseShifts,
            ICosineProvider cosineProvider,
            Span<double> sinBuffer,
            Span<double> cosBuffer)
        {
            // With f=0.5 Hz, t=1 s and φ=0, the argument is 2π·0.5·1 − 0 = π, so sin is 0 and cos
            // is −1.
            var argFactor = 2.0 * Math.PI * time;

            ArrayExtensions.EnsureArrayExact(ref argBuffer, numberOfWaveComponents);

            TensorPrimitives.Multiply(waveComponentFrequencies, argFactor, (Span<double>)argBuffer);
            // The subtraction runs in place on the scratch array, so after this line it holds
            // 2π·f·t − φ for every component.
            TensorPrimitives.Subtract((ReadOnlySpan<double>)argBuffer, phaseShifts, (Span<double>)argBuffer);

            for (int i = 0; i < numberOfWaveComponents; i++)
            {
                sinBuffer[i] = cosineProvider.Sin(argBuffer![i]);
                cosBuffer[i] = cosineProvider.Cos(argBuffer[i]);
            }
        }
    }
}
