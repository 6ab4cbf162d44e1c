/*
 * Reconstructs wave-induced response time histories by summing, at every output time, the
 * contributions of all wave components. The constructor does the time-dependent work once. It
 * fills heading-interpolation indices and weights for each time step and component, using headings
 * corrected by yaw drift. It also builds sine and cosine phase-factor tables and collects the
 * headings actually referenced, then passes them to the response database. Each AddResponse* call
 * fetches unit responses and scales them for each degree of freedom. It evaluates the sum on the
 * CPU, or through GPUCosineSummation when allowed. The result is then added into the caller's time
 * series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using MELVENIX.Sesam.RecTool.Commons;
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.Fourier;
using MELVENIX.Sesam.RecTool.Fourier.CL;
using MELVENIX.Sesam.RecTool.HydSim.Interfaces;
using MELVENIX.Sesam.RecTool.Interpolation;
using MELVENIX.Sesam.RecTool.Parsers;
using MELVENIX.Sesam.RecTool.Sif;
using MELVENIX.Sesam.RecTool.UnitResponseDatabase;

namespace MELVENIX.Sesam.RecTool.RecTool1;

/// <summary>
/// Dispose releases the GPU summation object when one was created.
/// </summary>
public class WaveComponentCosineReconstructor : IWaveResponseAccumulator, IDisposable
{
    private readonly bool allowGPU;
    private GPUCosineSummation? gpuReconstructor;
    private bool gpuInitialized = false;
    private WaveComponentCosineReconstructorGPUData gpuData;

    /// <summary>
    /// All three arrays are indexed [timeStep][waveComponent]. Only the upper heading's weight is
    /// stored, and EvaluateCartesian receives the three rows for one time step together.
    /// </summary>
    private int[][] interpolationIndices1;
    private int[][] interpolationIndices2;
    private double[][] interpolationWeights2;

    // Main data
    private readonly double[] waveComponentFrequencies;
    /// <summary>
    /// Real and imaginary parts of amplitude·e^(i·phase) for each wave component, in provider
    /// order.
    /// </summary>
    private readonly double[] waveComponentsReal;
    private readonly double[] waveComponentsImag;
    /// <summary>
    /// Index it here is also row it of the caller's time series. The drift series is read at it +
    /// firstIndexTimeOutput.
    /// </summary>
    private readonly double[] outputTimes;

    private readonly int numberOfResponseFrequencies;
    private readonly int numberOfWaveComponents;

    private readonly double[] responseFrequencies;
    private readonly IUnitResponseDatabaseComplex waveResponseDatabase;
    private readonly InterpolationSpecification interpolationSpecification;

    // Pre-computed cosine and sine phase shift factors for each time step and wave component,
    // forming a matrix where the first dimension is time steps and the second dimension is wave components.
    private readonly double[][] sinBufferOnTimeStep;
    private readonly double[][] cosBufferOnTimeStep;

    private readonly int numberOfHeadings;
    private readonly int firstIndexTimeOutput;
    /// <summary>
    /// Ascending, duplicate-free heading indices referenced by any time step and component.
    /// ProcessSingleDof copies only these rows, and the stored interpolation indices never point at
    /// any other row.
    /// </summary>
    private readonly int[] relevantWaveDirectionIndicesSorted;
    /// <summary>
    /// Thread-static scratch arrays let several threads run summations at once without locking.
    /// They are reallocated when their sizes do not match the instance using them.
    /// </summary>
    [ThreadStatic] private static Complex[][]? singleDofBuffer;
    [ThreadStatic] private static double[]? filteredComponentsBufferReal;
    [ThreadStatic] private static double[]? filteredComponentsBufferImag;
    [ThreadStatic] private static double[]? resultsBuffer;
    [ThreadStatic] private static Complex[][][]? waveResponseBuffer;

    /// <param name="firstIndexTimeOutput">Index of the first time step that should be included in the output. All previous steps will be cut off.</param>
    public WaveComponentCosineReconstructor(IWaveComponents waveComponentProvider,
        IHydrodynamicSimulation? hydrodynamicSimulation, ResponseDatabase? metadata,
        IEnumerable<double> outputTimes, int firstIndexTimeOutput, IUnitResponseDatabaseComplex waveResponseDatabase,
        InterpolationSpecification interpolationSpecification, bool allowGPU, int parallelism, bool useLutCosine, bool useDriftMotionCorrection)
    {
        // Resetting affects only the constructing thread's copies. Other threads keep their arrays
        // until InitializeBuffers finds a size mismatch.
        singleDofBuffer = null;
        waveResponseBuffer = null;
        resultsBuffer = null;
        filteredComponentsBufferReal = null;
        filteredComponentsBufferImag = null;
        this.interpolationSpecification = interpolationSpecification;
        this.waveResponseDatabase = waveResponseDatabase;
        this.firstIndexTimeOutput = firstIndexTimeOutput;

        numberOfResponseFrequencies = waveResponseDatabase.NumberOfFrequencies;
        responseFrequencies = waveResponseDatabase.GetFrequenciesHz().ToArray();

        this.outputTimes = outputTimes.ToArray();
        numberOfWaveComponents = waveComponentProvider.NumberOfComponents;
        // Tables indexed [timeStep][waveComponent], filled row by row in the loop below.
        sinBufferOnTimeStep = ArrayExtensions.CreateArray<double>(this.outputTimes.Length, numberOfWaveComponents);
        cosBufferOnTimeStep = ArrayExtensions.CreateArray<double>(this.outputTimes.Length, numberOfWaveComponents);

        var driftCalculator = new WaveComponentDriftCalculator(hydrodynamicSimulation, useDriftMotionCorrection, waveComponentProvider, metadata);

        var waveHeadings = waveComponentProvider.HeadingDeg;
        var interpolator1 = new InterpolationPeriodic(waveResponseDatabase.GetWaveDirections(), null, 360d);

        // dim1 = dt, dim 2 = wc
        interpolationIndices1 = ArrayExtensions.CreateArray<int>(this.outputTimes.Length, numberOfWaveComponents);
        interpolationIndices2 = ArrayExtensions.CreateArray<int>(this.outputTimes.Length, numberOfWaveComponents);
        interpolationWeights2 = ArrayExtensions.CreateArray<double>(this.outputTimes.Length, numberOfWaveComponents);

        var shiftBuffer = new double[numberOfWaveComponents];

        waveComponentFrequencies = waveComponentProvider.FrequenciesHz;

        // The series is offset by firstIndexTimeOutput, so it must hold at least
        // outputTimes.Length + firstIndexTimeOutput values. With an offset of 100, output step 0
        // reads drift entry 100.
        var yawDriftSeries = driftCalculator.GetYawDriftTimeSeries(hydrodynamicSimulation, useDriftMotionCorrection, this.outputTimes.Length, this.firstIndexTimeOutput);

        System.Collections.Generic.SortedSet<int> uniqueIndices = new System.Collections.Generic.SortedSet<int>();
        for (int it = 0; it < this.outputTimes.Length; it++)
        {
            // shiftBuffer is reused: it is refilled for step it here and consumed by the sin/cos
            // computation at the end of the same iteration.
            driftCalculator.CalculatePhaseShiftFromDrift(it, hydrodynamicSimulation, waveComponentProvider, this.firstIndexTimeOutput, shiftBuffer);
            double drift = yawDriftSeries[it + this.firstIndexTimeOutput];
            for (int iw = 0; iw < numberOfWaveComponents; iw++)
            {
                // Headings are corrected by the current yaw drift: a 30° component with 5° drift
                // is looked up at 25°.
                double heading_new = waveHeadings[iw] - drift;
                var indicesWeights = interpolator1.GetIndicesAndWeights(heading_new);
                interpolationIndices1[it][iw] = indicesWeights.Lower.Item1;
                interpolationIndices2[it][iw] = indicesWeights.Upper.Item1;
                interpolationWeights2[it][iw] = indicesWeights.Upper.Item2;
                // The set keeps both neighbours of every lookup in sorted order, giving the
                // minimal list of headings to cache.
                uniqueIndices.Add(indicesWeights.Lower.Item1);
                uniqueIndices.Add(indicesWeights.Upper.Item1);
            }

            // Phase factors include the drift phase shift for this time. The lookup-table cosine
            // is used only when useLutCosine is set.
            CosineSummation.ComputeSinCosPhaseShiftFactors(this.outputTimes[it], waveComponentFrequencies, numberOfWaveComponents, shiftBuffer, useLutCosine ? LookupTableCosineProvider.Instance : SystemMathCosineProvider.Instance, sinBufferOnTimeStep[it], cosBufferOnTimeStep[it]);
        }

        relevantWaveDirectionIndicesSorted = uniqueIndices.ToArray();

        // Set the relevant heading indices for cached access
        this.waveResponseDatabase.SetRelevantHeadingIndices(relevantWaveDirectionIndicesSorted);

        // Converts polar amplitude and phase to Cartesian form: amplitude 2 with phase π/2 gives
        // (0, 2). The lazy Zip is enumerated once for each part.
        var waveElevationBufferTemp = waveComponentProvider.Amplitudes.Zip(waveComponentProvider.Phases, (amp, phase) => Complex.FromPolarCoordinates(amp, phase));
        waveComponentsReal = waveElevationBufferTemp.Select(x => x.Real).ToArray();
        waveComponentsImag = waveElevationBufferTemp.Select(x => x.Imaginary).ToArray();

        this.allowGPU = allowGPU;
        numberOfHeadings = waveResponseDatabase.NumberOfWaveDirections;

        // Flattened GPU inputs are built only when GPU use is allowed, and so exist only for
        // instances that can reach ComputeOnGPU.
        if (this.allowGPU)
        {
            SetGPUOnlyData(waveComponentProvider, hydrodynamicSimulation, yawDriftSeries, driftCalculator);
        }
    }

    public void AddResponseReactions(int nodeIndex, List<double[]> timeSeries, double loadFactorDynamic)
    {
        // Buffers must exist before the database fills waveResponseBuffer for this thread.
        InitializeBuffers();
        waveResponseDatabase.FillUnitReactionsForAllWaveDirections(nodeIndex, waveResponseBuffer!); // we are using a cached buffer
        AddResponse(nodeIndex, timeSeries, loadFactorDynamic, waveResponseBuffer!);
    }

    public void AddResponseLoadSum(List<double[]> timeSeries, double loadFactorDynamic)
    {
        InitializeBuffers();
        // The database's cached load-sum array is passed straight through, so the thread's
        // waveResponseBuffer is not used here.
        var loadSum = waveResponseDatabase.GetCachedUnitLoadSumForAllWaveDirections();
        AddResponse(0, timeSeries, loadFactorDynamic, loadSum);
    }

    public void AddResponseWaveElevation(List<double[]> timeSeries)
    {
        InitializeBuffers();

        // We always use the interpolation function on the CPU for wave elevation because the number of frequencies is typically small and the GPU overhead would not be worth it.
        var constantInterpolator = new ConstantUnitaryRealValuedField();
        // The constant field replaces unit responses, so the sum yields the wave elevation itself.
        // It is written to column 0 with no load factor.
        ComputeOnCPU(constantInterpolator, resultsBuffer!);
        AddResponseFromBufferToTimeSeries(timeSeries, 0, resultsBuffer!);
    }

    public void AddResponseDisplacement(int nodeIndex, List<double[]> timeSeries, double loadFactorDynamic)
    {
        InitializeBuffers();

        waveResponseDatabase.FillUnitDisplacementsForAllWaveDirections(nodeIndex, waveResponseBuffer!);
        AddResponse(nodeIndex, timeSeries, loadFactorDynamic, waveResponseBuffer!);
    }

    public void Dispose()
    {
        // Setting the reference to null makes a second call do nothing.
        gpuReconstructor?.Dispose();
        gpuReconstructor = null;
    }

    private void AddResponse(int nodeIndex, List<double[]> timeSeries, double loadFactorDynamic, Complex[][][] cache) // cache[headingIndex][dof][fIndex]
    {
        // All six degrees of freedom are processed in turn, each reusing the same thread buffers,
        // and the results land in columns 0 to 5.
        for (int dof = 0; dof < 6; dof++)
        {
            ProcessSingleDof(dof, timeSeries, loadFactorDynamic, cache);
        }
    }

    /// <summary>
    /// Buffers are initialized on-demand for each thread to avoid excessive memory allocation.
    /// </summary>
    private void InitializeBuffers()
    {
        // Thread-static buffers may have been sized by another instance. Sizes are rechecked on
        // every call, and the checks on element 0 are skipped when there are no headings.
        if (singleDofBuffer == null || singleDofBuffer.Length != numberOfHeadings
            || (numberOfHeadings > 0 && singleDofBuffer[0].Length != numberOfResponseFrequencies))
        {
            singleDofBuffer = ArrayExtensions.CreateArray<Complex>(this.numberOfHeadings, numberOfResponseFrequencies);
        }
        if (waveResponseBuffer == null || waveResponseBuffer.Length != numberOfHeadings
            || (numberOfHeadings > 0 && waveResponseBuffer[0][0].Length != numberOfResponseFrequencies))
        {
            waveResponseBuffer = ArrayExtensions.CreateArray<Complex>(numberOfHeadings, 6, numberOfResponseFrequencies);
        }
        if (resultsBuffer == null || resultsBuffer.Length != outputTimes.Length)
        {
            resultsBuffer = new double[outputTimes.Length];
        }
    }

    /// <summary>
    /// Scales the unit responses for one degree of freedom, evaluates the sum for all output times,
    /// and adds it into column dof.
    /// </summary>
    private void ProcessSingleDof(int dof, List<double[]> timeSeries, double loadFactorDynamic, Complex[][][] cache) // cache[headingIndex][dof][fIndex]
    {
        _ = cache.Length;

        // Fill single dof buffer for all headings (including dynamic load factor)
        for (int i = 0; i < relevantWaveDirectionIndicesSorted.Length; i++)
        {
            var headingIndex = relevantWaveDirectionIndicesSorted[i];
            var unitResponseForAllFrequencies = cache[headingIndex];
            for (int ifreq = 0; ifreq < numberOfResponseFrequencies; ifreq++)
            {
                // The load factor is applied before summation, so unit response (2, 1) with factor
                // 1.5 becomes (3, 1.5).
                singleDofBuffer![headingIndex][ifreq] = unitResponseForAllFrequencies[dof][ifreq] * loadFactorDynamic;
            }
        }

        // Any GPU exception falls back to the CPU with the same scaled buffer. A failed Initialize
        // leaves gpuInitialized false, so later calls retry it first.
        if (allowGPU)
        {
            var gpuInterpolator = InterpolationHelpers.GetStepInterpolatorFunctionForGPU(responseFrequencies, singleDofBuffer!, interpolationSpecification, waveComponentFrequencies);
            try
            {
                ComputeOnGPU(gpuInterpolator, resultsBuffer!);
            }
            catch (Exception ex)
            {
                ComputeOnCPU(singleDofBuffer!, resultsBuffer!);
                Console.WriteLine("GPU computation failed: " + ex.Message + ". Falling back to CPU.");
            }
        }
        else
        {
            ComputeOnCPU(singleDofBuffer!, resultsBuffer!);
        }

        AddResponseFromBufferToTimeSeries(timeSeries, dofIndex: dof, buffer: resultsBuffer!);
    }

    /// <summary>
    /// Values are added, not assigned, so repeated calls accumulate. Every row needs at least
    /// dofIndex + 1 entries, and there must be as many rows as output times.
    /// </summary>
    private void AddResponseFromBufferToTimeSeries(List<double[]> timeSeries, int dofIndex, double[] buffer)
    {
        for (int it = 0; it < outputTimes.Length; it++)
        {
            timeSeries[it][dofIndex] += buffer[it];
        }
    }

    private void ComputeOnCPU(Complex[][] singleDofBuffer, double[] results)
    {
        var interpolator = InterpolationHelpers.GetStepInterpolatorFunctionForCPU(responseFrequencies, singleDofBuffer!, interpolationSpecification, waveComponentFrequencies);
        ComputeOnCPU(interpolator, results);
    }

    private void ComputeOnCPU(IInterpolator2DInSteps interpolator, double[] results)
    {
        // Scratch arrays are kept at exactly one slot per wave component and shared across calls
        // on the same thread.
        var localBufferSize = numberOfWaveComponents;
        ArrayExtensions.EnsureArrayExact(ref filteredComponentsBufferReal, localBufferSize);
        ArrayExtensions.EnsureArrayExact(ref filteredComponentsBufferImag, localBufferSize);

        var freqs = waveComponentFrequencies;
        var waveComponentsReal1 = waveComponentsReal;
        var waveComponentsImag1 = waveComponentsImag;

        // Local variables for indexing
        var localSinBufferOnTime = sinBufferOnTimeStep;
        var localCosBufferOnTime = cosBufferOnTimeStep;
        var localIndices0 = interpolationIndices1;
        var localIndices1 = interpolationIndices2;
        var localWeights = interpolationWeights2;

        var firstCompIndex = interpolator.FirstFrequencyIndexInclusive;
        // Clamps the interpolator's frequency window to the component arrays: with 100 components,
        // a first index of 90 and 20 relevant frequencies, 10 are used.
        var safeCount = Math.Min(interpolator.NumberOfRelevantFrequencies, freqs.Length - firstCompIndex);

        _ = freqs.AsSpan(firstCompIndex, safeCount);

        // Components outside the window starting at the first index are never passed on, so they
        // add nothing to results[it].
        for (int it = 0; it < this.outputTimes.Length; it++)
        {
            // 1. Interpolate unit responses at the current time step's headings.
            interpolator.EvaluateCartesian(filteredComponentsBufferReal!, filteredComponentsBufferImag!, localIndices0[it], localIndices1[it], localWeights[it]);

            // 2. Sum up contributions from the wave components
            var filteredReal = filteredComponentsBufferReal.AsSpan(interpolator.FirstFrequencyIndexInclusive, safeCount);
            var filteredImag = filteredComponentsBufferImag.AsSpan(interpolator.FirstFrequencyIndexInclusive, safeCount);

            // Slice the wave component spans from the start index for the count
            var waveCompRealSlice = waveComponentsReal1.AsSpan(interpolator.FirstFrequencyIndexInclusive, safeCount);
            var waveCompImagSlice = waveComponentsImag1.AsSpan(interpolator.FirstFrequencyIndexInclusive, safeCount);

            // Calculate Amplitude * WaveComponent
            TensorUtilities.ComplexMultiply(
                waveCompRealSlice,
                waveCompImagSlice,
                filteredReal,
                filteredImag,
                safeCount
            );

            // Phase factors are sliced with the same start and count, so each one stays aligned
            // with its wave component.
            var localSin = localSinBufferOnTime[it].AsSpan(interpolator.FirstFrequencyIndexInclusive, safeCount);
            var localCos = localCosBufferOnTime[it].AsSpan(interpolator.FirstFrequencyIndexInclusive, safeCount);

            results[it] = CosineSummation.Evaluate(filteredReal, filteredImag, localSin, localCos, safeCount);
        }
    }

    /// <summary>
    /// The GPU object is created and initialized once per instance from the flattened constructor
    /// data. Throwing on failure lets ProcessSingleDof fall back to the CPU.
    /// </summary>
    private void ComputeOnGPU(IInterpolator2DInSteps interpolator, double[] resultsBuffer)
    {
        if (!gpuInitialized)
        {
            gpuReconstructor ??= new GPUCosineSummation();
            gpuInitialized = gpuReconstructor.Initialize(
                outputTimes,
                gpuData.PhaseShiftOnRunningIndex,
                gpuData.WaveComponentPhases,
                gpuData.WaveComponentAmplitudes,
                waveComponentFrequencies,
                gpuData.HeadingDriftAdjustedOnRunningIndex,
                gpuData.ResponseHeadings
                );
        }
        if (!gpuInitialized)
        {
            throw new Exception("GPU initialization failed.");
        }
        // Compute returns one value per output time, copied into the caller's buffer from index 0.
        var gpuResults = gpuReconstructor!.Compute(interpolator);
        gpuResults.CopyTo(resultsBuffer, 0);
    }

    /// <summary>
    /// Unlike the CPU path, the GPU gets raw drift-corrected headings and phase shifts instead of
    /// precomputed indices and sin/cos tables. Both use the flat index it·numberOfWaveComponents +
    /// iw: with 50 components, step 2 and component 7 give 107.
    /// </summary>
    private void SetGPUOnlyData(IWaveComponents waveComponentProvider, IHydrodynamicSimulation? hydrodynamicSimulation, double[] yawDriftSeries, WaveComponentDriftCalculator driftCalculator)
    {
        gpuData = new WaveComponentCosineReconstructorGPUData
        {
            PhaseShiftOnRunningIndex = new double[numberOfWaveComponents * outputTimes.Length],
            HeadingDriftAdjustedOnRunningIndex = new double[numberOfWaveComponents * outputTimes.Length],
            WaveComponentAmplitudes = waveComponentProvider.Amplitudes,
            WaveComponentPhases = waveComponentProvider.Phases,
            ResponseHeadings = waveResponseDatabase.GetWaveDirections().ToArray()
        };

        // This overload fills the whole flat array for all output times at once, with the same
        // time offset as the CPU path.
        driftCalculator.CalculatePhaseShiftFromDrift(
            hydrodynamicSimulation, waveComponentProvider, outputTimes.Length, firstIndexTimeOutput,
            gpuData.PhaseShiftOnRunningIndex);

        var waveHeadings = waveComponentProvider.HeadingDeg;
        for (int it = 0; it < outputTimes.Length; it++)
        {
            // The same drift offset as in the constructor keeps the GPU and CPU headings identical
            // for each time step.
            var drift = yawDriftSeries[it + firstIndexTimeOutput];
            for (int iw = 0; iw < numberOfWaveComponents; iw++)
            {
                var heading_new = waveHeadings[iw] - drift;
                gpuData.HeadingDriftAdjustedOnRunningIndex[it * numberOfWaveComponents + iw] = heading_new;
            }
        }
    }
}

public struct WaveComponentCosineReconstructorGPUData
{
    public double[] PhaseShiftOnRunningIndex { get; set; } // Size: times * numberOfComponents
    public double[] HeadingDriftAdjustedOnRunningIndex { get; set; } // Size: times * numberOfComponents

    /// <summary>
    /// Per-component values taken directly from the wave component provider, in the same order as
    /// the frequencies.
    /// </summary>
    public double[] WaveComponentPhases { get; set; }
    public double[] WaveComponentAmplitudes { get; set; }

    /// <summary>
    /// The database wave directions that the drift-corrected headings are interpolated against.
    /// </summary>
    public double[] ResponseHeadings { get; set; }
}
