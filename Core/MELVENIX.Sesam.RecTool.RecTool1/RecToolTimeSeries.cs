using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.HydSim;
using MELVENIX.Sesam.RecTool.HydSim.Interfaces;
using MELVENIX.Sesam.RecTool.Fourier;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MELVENIX.Sesam.RecTool.Interpolation;
using MELVENIX.Sesam.RecTool.UnitResponseDatabase;
using MELVENIX.Sesam.RecTool.Parsers;
using MELVENIX.Sesam.RecTool.Commons;

namespace MELVENIX.Sesam.RecTool.RecTool1 {
    /// <summary>
    /// Reconstructs time series of quantities based on cached unit response databases.
    /// The main function is <see cref="TryGetTimeSeriesReactions(int, int, List{double[]})"/>. Also, displacement time series can be
    /// restored by <see cref="TryGetTimeSeriesDisplacement(int, List{double[]})"/>.
    /// An instance to this class can be obtained by dependency injection.
    /// <see cref="TimeSeriesMetaData"/> contains information about the time series and should be checked first to retrieve
    /// step size etc.
    /// </summary>
    public partial class RecToolTimeSeries : IDisposable
    {
        /// <summary>
        /// Set in the constructor and not replaced here; all reconstruction paths read the
        /// databases through this field.
        /// </summary>
        private IUnitResponseDatabases unitResponseDatabases;
        private IWaveResponseAccumulator waveResponseAccumulator;
        private NodalForceSummer nodalForceSummer;

        /// <summary>
        /// Captured from the input once, in the constructor, so changing the input object later has
        /// no effect on this instance.
        /// </summary>
        private readonly bool useFFT;
        private readonly bool useGPU;
        private readonly bool useCosineApproximation;

        private readonly RecToolInput input;
        private readonly RecToolWorkflowInput workflowInput;
        /// <summary>
        /// One inverse transformer per unit motion response, in database order. The load sum motion
        /// path indexes it by the same motion response index, so the order of adding must match.
        /// </summary>
        private readonly List<IFrequencyDomainResponseAccumulator> iFFTMotion = new();
        private readonly ILogger logger;
        private bool initialized = false;
        private InterpolationSmoothingConfiguration interpolationSmoothingConfiguration;

        /// <summary>
        /// Per-thread scratch buffers shared by all instances on that thread. They are sized on
        /// demand in EnsureBuffers, so two instances on one thread must not build series in an
        /// interleaved way.
        /// </summary>
        [ThreadStatic]
        private static Complex[][] responseForDofs;
        [ThreadStatic]
        private static double[] responseStatic;
        [ThreadStatic]
        private static double[][] bufferDisplacement;
        [ThreadStatic]
        private static double[][] bufferReaction;
        [ThreadStatic]
        private static double[] bufferRealUnitResponse;
        [ThreadStatic]
        private static Complex[][] bufferMotionUnitResponse;
        private readonly RecToolLoadManager loadManager;
        private IWaveComponents waveComponentProvider { get; set; }

        /// <summary>
        /// Returns meta information about the time series, including the time step, time range, and so on.
        /// </summary>
        public TimeSeriesMetaData TimeSeriesMetaData { get; private set; }
        /// <summary>
        /// If true, a CSV file for each requested response quantity will be returned.
        /// </summary>
        public bool PrintCsvFileForTimeSeries { get; set; }
        /// <summary>
        /// Sets the file prefix
        /// </summary>
        public string CsvFilePrefix { get; set; } = string.Empty;
        /// <summary>
        /// Returns metadata about the wave spectra used to calculate time series.
        /// </summary>
        public WaveComponentInfo WaveComponentInfo { get => waveComponentProvider?.WaveComponentInfo; }

        /// <summary>
        /// See <see cref="RecToolTimeSeries"/> for documentation.
        /// </summary>
        public RecToolTimeSeries(RecToolLoadManager loadManager, IUnitResponseDatabases databases, RecToolInput input, RecToolWorkflowInput workflowInput = null, ILogger logger = null) {
            this.input = input;
            this.workflowInput = workflowInput ?? new RecToolWorkflowInput();
            PrintCsvFileForTimeSeries = input.PrintCsvFileForTimeSeries;
            CsvFilePrefix = input.CsvFilePrefix;
            this.logger = logger ?? NullLogger.Instance;
            this.useFFT = input.UseFFTOnTimeSeriesTransform;
            // The GPU is used if either the input or the workflow asks for it.
            this.useGPU = input.AllowGPU || this.workflowInput.GPU;
            this.useCosineApproximation = input.AllowFastCosineApproximation;
            this.loadManager = loadManager;
            this.unitResponseDatabases = databases;
        }

        /// <summary>
        /// Return time series for a single reaction/DOF defined by the input node number and the reaction node index (which
        /// should correspond to the degree of freedom index).
        /// </summary>
        /// <param name="internalNodeNumber">Internal node number (usually prepared from Superelement file.)</param>
        /// <param name="reactionNodeIndex">On a given node, the degree of freedom from 0 to 5. These are prepared from Superelement file.</param>
        /// <param name="timeSeries">Parameter to backfill. Should be <see cref="TimeSeriesMetaData.NumberOfSamples"/> long.</param>
        /// <returns>True if successful.</returns>
        public bool TryGetTimeSeriesReactions(int internalNodeNumber, int reactionNodeIndex, List<double[]> timeSeries)
            => TryGetTimeSeriesForNode<ReactionSelector>(internalNodeNumber, reactionNodeIndex, timeSeries);

        /// <summary>
        /// Return time series of nodal displacement for a given node defined by an input internal node number.
        /// Will always have six components per time step, as specified by <see cref="TryGetTimeSeriesForNode{TSelector}(int, int, List{double[]})"/>.
        /// </summary>
        /// <param name="internalNodeNumber">Internal node number (usually prepared from Superelement file.)</param>
        /// <param name="timeSeries">Parameter to backfill. Should be <see cref="TimeSeriesMetaData.NumberOfSamples"/> long.</param>
        /// <returns>True if successful.</returns>
        public bool TryGetTimeSeriesDisplacement(int internalNodeNumber, List<double[]> timeSeries) {
            // The displacement path takes the node index as the internal node number minus one, so
            // internal node numbers are taken as starting at 1.
            return TryGetTimeSeriesForNode<DisplacementSelector>(internalNodeNumber, internalNodeNumber - 1, timeSeries);
        }

        /// <summary>
        /// Return load sum response for motion contributions (radiation and drift).
        /// </summary>
        /// <param name="timeSeries">Parameter to backfill. Should be <see cref="TimeSeriesMetaData.NumberOfSamples"/> long.</param>
        /// <returns>True if the backfilling is successful.</returns>
        public bool TryGetTimeSeriesLoadSumMotion(out List<double[]> timeSeries) =>
            TryBuildTimeSeries(series => {
                // Always zero here, so every motion response adds its load sum into the same
                // buffer slot offset.
                int idim = 0;
                for (int i = 0; i < unitResponseDatabases.NumberOfUnitMotionResponses; i++) {
                    // Each contribution is summed into bufferDisplacement in the frequency domain,
                    // and a single inverse transform follows. bufferDisplacement was zero filled
                    // by EnsureBuffers before this lambda runs.
                    AddResponseFFT(iFFTMotion[i], idim, 1.0, unitResponseDatabases.GetUnitMotionResponse(i).GetCachedUnitLoadSum(), bufferDisplacement);
                }
                // Only output steps are copied out, offset by FirstTimeIndexOutput into the full
                // computation grid. For example, a first output index of 100 maps output step 0 to
                // sample 100.
                RecToolUtilities.ComputeIFFTAndAddToTimeSeries(
                    TimeSeriesMetaData.NumberOfSamples,
                    bufferDisplacement,
                    series,
                    GetNumberOfOutputTimeSteps(),
                    loadManager.FirstTimeIndexOutput,
                    loadManager.ComputationTimes,
                    ndofs: 6
                );
            }, out timeSeries);

        /// <summary>
        /// Return wave elevation response time series.
        /// </summary>
        /// <param name="timeSeries">Parameter to backfill. Should be <see cref="TimeSeriesMetaData.NumberOfSamples"/> long.</param>
        /// <returns>True if the backfilling is successful.</returns>
        public bool TryGetTimeSeriesWaveElevation(out List<double[]> timeSeries) =>
            TryBuildTimeSeries(series => {
                // When no wave accumulator was created, the series stays all zeros and the call
                // still reports success.
                waveResponseAccumulator?.AddResponseWaveElevation(series);
            }, out timeSeries, numberOfComponents: 1);

        /// <summary>
        /// Return load sum response for wave loading contributions (Froude-Krylov and diffraction).
        /// </summary>
        /// <param name="timeSeries">Parameter to backfill. Should be <see cref="TimeSeriesMetaData.NumberOfSamples"/> long.</param>
        /// <returns>True if the backfilling is successful.</returns>
        public bool TryGetTimeSeriesLoadSumWave(out List<double[]> timeSeries) =>
            TryBuildTimeSeries(TryFillWave, out timeSeries);

        /// <summary>
        /// Return load time signal for static case loads database (GRAV/CENTRIFUGAL or Nodal loads)
        /// </summary>
        /// <param name="timeSeries">Parameter to backfill. Should be <see cref="TimeSeriesMetaData.NumberOfSamples"/> long.</param>
        /// <returns>True if the backfilling is successful.</returns>
        public bool TryGetTimeSeriesLoadSumStatic(out List<double[]> timeSeries) =>
            TryBuildTimeSeries(accumulator => {
                // The static response cases and StaticLoadFactors are matched by index, so both
                // must have the same order and length.
                for (int case_index = 0; case_index < (unitResponseDatabases.HasStaticResponse ? 1 : 0); case_index++) {
                    var static_response = unitResponseDatabases.GetStaticResponse();
                    var load = loadManager.StaticLoadFactors[case_index];
                    // A case whose load sum cannot be filled is skipped silently instead of
                    // failing the whole series.
                    if (static_response.TryFillStaticResponseLoadSum(responseStatic)) {
                        AddStaticResponse(accumulator, responseStatic, load);
                    }
                }
            }, out timeSeries);

        // Adds response from static loads (lasting from when launched and back to zero)
        public static void AddStaticResponse(List<double[]> timeSeries, double[] staticResponse, double loadFactor) {
            // The static response is constant in time: the same scaled value is added at every
            // step. For example, a response of 2.0 with a factor of 0.5 adds 1.0 to each step.
            int N = timeSeries.Count;
            for (int i = 0; i < N; i++) {
                var current = timeSeries[i];
                // Only the first six components are touched, so every array in timeSeries must
                // have at least six entries.
                for (int j = 0; j < 6; j++) {
                    current[j] += staticResponse[j] * loadFactor;
                }
            }
        }

        /// <summary>
        /// Initialize the instances for fast performance, based on the data available in <see cref="unitResponseDatabases"/>.
        /// This should be called after a complete load definition has been created. It is allowed to modify the loads after calling this,
        /// but you cannot add a different type of load afterwards (such as o add a load type which was not available when
        /// calling initialize).
        /// </summary>
        public void Initialize() {
            // Initialize must run exactly once. A second call throws instead of rebuilding the
            // transformers, which would otherwise be added twice to the lists.
            if (this.initialized) {
                throw new Exception("Initialization can only happen once.");
            }

            if (!unitResponseDatabases.Initialized) {
                throw new Exception("No unit response database has been attached.");
            }

            // The nodal summer is sized from DOFs per node times result cases, so it must be
            // created before any nodal series is requested.
            if (unitResponseDatabases.HasNodalResponse) {
                nodalForceSummer = new NodalForceSummer(
                    GetNumberOfOutputTimeSteps(),
                    loadManager.FirstTimeIndexOutput,
                    unitResponseDatabases.GetUnitNodalResponse().NumberOfDofsPerNode * unitResponseDatabases.GetUnitNodalResponse().GetNumberOfResultCases(),
                    loadManager.ComputationTimes.Length
                );
                if (this.useGPU) {
                    // Only SesamNodalLoads signals are registered for GPU use; other nodal force
                    // providers keep the default path.
                    var loadParsers = loadManager.NodalForces.Where(parser => parser.signal is SesamNodalLoads);
                    foreach (var loadImpl in loadParsers) {
                        nodalForceSummer.PreferGPUForThisForceProvider(loadImpl.signal, unitResponseDatabases.GetNodalIndexationInformation());
                    }
                }
            }

            // The metadata must be set before InitializeMotionResponse and InitializeWaveResponse,
            // since the transformers read NumberOfSamples and StepSize from it.
            TimeSeriesMetaData = MELVENIX.Sesam.RecTool.RecTool1.TimeSeriesMetaData.GetMetaData(loadManager.ComputationTimes);

            // The smoothing configuration is built only when frequency-domain responses exist.
            // Otherwise it stays null and is passed on as null.
            if (unitResponseDatabases.HasWaveResponse || unitResponseDatabases.HasMotionResponse) {
                this.interpolationSmoothingConfiguration = InterpolationHelpers
                    .GetSmoothingConfig(unitResponseDatabases.GetResponseFrequencies(), RecToolUtilities.GetInterpolationSpecification(input));
            }
            InitializeMotionResponse();
            InitializeWaveResponse();

            // The flag is set last, so if any step above throws, the instance stays uninitialised
            // and every Try method fails validation.
            this.initialized = true;
        }

        public void Dispose() {
            waveResponseAccumulator?.Dispose();
        }

        private void ClearTimeSeries(ref List<double[]> timeSeries) {
            foreach (var item in timeSeries) {
                // Any step array that is missing or does not have exactly six components throws
                // before any clearing is done for it.
                if (item == null || item.Length != 6) {
                    throw new Exception("The time series list must contain 6 entries for each time step.");
                }

                Array.Clear(item);
            }
        }

        private bool TryBuildTimeSeries(Action<List<double[]>> build, out List<double[]> timeSeries, int numberOfComponents = 6) {

            // This runs outside the try block, so calling any Try method before Initialize throws
            // instead of returning false.
            ValidateInitialized();
            try {
                // The thread-static buffers must be sized and zeroed on the calling thread before
                // the build action uses them.
                EnsureBuffers();


                timeSeries = RecToolUtilities.GetNodalDisplacementList(GetNumberOfOutputTimeSteps(), numberOfComponents);
                build(timeSeries);
                return true;
            } catch (Exception) {
                timeSeries = null;
            }

            return false;
        }

        private void EnsureBuffers() {
            if (unitResponseDatabases.HasResponseFrequencies) {
                // The motion buffer is only ensured, not zeroed, while responseForDofs is zero
                // filled. The first is taken to be overwritten by fill calls, the second to be
                // summed into.
                ArrayExtensions.EnsureArray(ref bufferMotionUnitResponse, 6, unitResponseDatabases.GetResponseFrequencies().Length);
                ArrayExtensions.EnsureZeroFilledArray(ref responseForDofs, 6, unitResponseDatabases.GetResponseFrequencies().Length);
            }

            if (unitResponseDatabases.HasNodalResponse) {
                // The exact-size variant is used here, so the buffer length equals the nodal block
                // size even if a larger buffer was used before.
                ArrayExtensions.EnsureArrayExact(ref bufferRealUnitResponse, unitResponseDatabases.GetUnitNodalResponse().NodalDataBlockSize);
            }

            int N = this.TimeSeriesMetaData.NumberOfSamples;
            ArrayExtensions.EnsureZeroFilledArray(ref responseStatic, 6);
            // The transform buffers are sized from the sample count through the FFT size helper,
            // not from the output step count, because the whole computation grid is transformed.
            ArrayExtensions.EnsureZeroFilledArray(ref bufferDisplacement, 6, FourierHelpers.CalculateFFTBufferSize(N));
            ArrayExtensions.EnsureZeroFilledArray(ref bufferReaction, 6, FourierHelpers.CalculateFFTBufferSize(N));
        }

        private void ValidateForWaveElevation() {
            if (loadManager.IsDriftMotionCorrectionDefinedAndSelected) {
                throw new InvalidOperationException("Wave elevation data cannot be used when drift motion data is defined.");
            }
        }

        private int GetNumberOfOutputTimeSteps() {
            return loadManager.GetNumberOfOutputTimeSteps();
        }

        private void InitializeForUnitMotionResponse(Complex[] frequencySignal) {
            // When the workflow does not initialise for time series, no motion transformer is
            // added, and iFFTMotion stays shorter than the number of motion responses.
            if (!this.workflowInput.InitializeForTimeSeries) return;
            var frequencies = FastFourierTransformer.GetFrequenciesReal(TimeSeriesMetaData.NumberOfSamples, TimeSeriesMetaData.StepSize);
            var iFFT = new InverseFastFourierTransformer(TimeSeriesMetaData.NumberOfSamples);
            iFFT.Init(frequencySignal, frequencies, this.interpolationSmoothingConfiguration);
            iFFTMotion.Add(iFFT);
        }

        private void InitializeForUnitWaveComponentResponse(IWaveComponents waveComponents) {
            if (workflowInput.InitializeForTimeSeries) {
                // The FFT reconstructor is used only for FFT-defined components with no drift
                // motion correction. In every other case the cosine reconstructor is used.
                if (this.waveComponentProvider.IsWaveComponentsDefinedAsFFTComponents && !loadManager.IsDriftMotionCorrectionDefinedAndSelected) {
                    waveResponseAccumulator = new WaveComponentFFTReconstructor(
                        unitResponseDatabases,
                        waveComponents,
                        RecToolUtilities.GetInterpolationSpecification(input),
                        GetNumberOfOutputTimeSteps(),
                        loadManager.FirstTimeIndexOutput,
                        loadManager.ComputationTimes
                    );
                } else {
                    waveResponseAccumulator = new WaveComponentCosineReconstructor(
                        waveComponentProvider,
                        loadManager.HydrodynamicSimulation,
                        unitResponseDatabases.GetMetadata(),
                        loadManager.GetOutputTimes(),
                        loadManager.FirstTimeIndexOutput,
                        unitResponseDatabases.GetUnitWaveResponse(),
                        RecToolUtilities.GetInterpolationSpecification(input),
                        useGPU,
                        workflowInput.MultithreadedReconstruction ? Environment.ProcessorCount : 1,
                        useCosineApproximation,
                        loadManager.IsDriftMotionCorrectionDefinedAndSelected
                    );
                }
            }
        }

        private void ValidateInitialized() {
            if (!initialized) {
                throw new InvalidOperationException("The instance has not been initialized.");
            }
        }

        /// <summary>
        /// The selector structs are used through static abstract members, so the generic node path
        /// chooses buffers and database calls without virtual dispatch.
        /// </summary>
        private readonly struct DisplacementSelector : INodeResponseSelector {
            /// <summary>
            /// Displacement and reaction use separate FFT buffers, so both can be built on the same
            /// thread without overwriting each other.
            /// </summary>
            public static double[][] FftBuffer => bufferDisplacement;

            public static void FillUnitResponse(IUnitResponseDatabase database, int nodeIndex, double[] buffer) =>
                database.FillUnitDisplacementsForNodeIndex(nodeIndex, buffer);

            public static void FillUnitMotionResponse(IUnitResponseDatabaseComplex database, int nodeIndex, Complex[][] buffer) =>
                database.FillUnitDisplacementsForNodeIndex(nodeIndex, buffer);

            public static void AddWaveResponse(IWaveResponseAccumulator accumulator, int nodeIndex, List<double[]> timeSeries, double loadFactorDynamic) =>
                accumulator.AddResponseDisplacement(nodeIndex, timeSeries, loadFactorDynamic);

            public static bool TryFillStaticResponse(IStaticDatabase database, int nodeIndex, double[] responseStatic) =>
                database.TryFillStaticResponseOnNodeIndex(nodeIndex, responseStatic);

        }
        private readonly struct ReactionSelector : INodeResponseSelector {
            public static double[][] FftBuffer => bufferReaction;

            public static void FillUnitResponse(IUnitResponseDatabase database, int nodeIndex, double[] buffer) =>
                database.FillUnitReactionsForNodeIndex(nodeIndex, buffer);

            public static void FillUnitMotionResponse(IUnitResponseDatabaseComplex database, int nodeIndex, Complex[][] buffer) =>
                database.FillUnitReactionsForNodeIndex(nodeIndex, buffer);

            public static void AddWaveResponse(IWaveResponseAccumulator accumulator, int nodeIndex, List<double[]> timeSeries, double loadFactorDynamic) =>
                accumulator.AddResponseReactions(nodeIndex, timeSeries, loadFactorDynamic);

            public static bool TryFillStaticResponse(IStaticDatabase database, int nodeIndex, double[] responseStatic) =>
                database.TryFillStaticReactionsOnNodeIndex(nodeIndex, responseStatic);
        }

        private interface INodeResponseSelector {
            static abstract double[][] FftBuffer { get; }
            static abstract void FillUnitResponse(IUnitResponseDatabase database, int nodeIndex, double[] buffer);
            static abstract void FillUnitMotionResponse(IUnitResponseDatabaseComplex database, int nodeIndex, Complex[][] buffer);
            static abstract void AddWaveResponse(IWaveResponseAccumulator accumulator, int nodeIndex, List<double[]> timeSeries, double loadFactorDynamic);
            static abstract bool TryFillStaticResponse(IStaticDatabase database, int nodeIndex, double[] responseStatic);
        }
    }
}
