/*
 * Sets up and drives time-step reconstruction of nodal displacements and reactions from unit
 * response databases. Initialize runs once under a lock: it builds the nodal force summer, derives
 * the time-series metadata from the load manager's computation times, then sets up radiation and
 * diffraction loads. Each complex load adds one inverse transformer to the displacement list and
 * one to the reaction list. For each step, AccumulateDiffractionResponses lets every transformer
 * add its contribution for that step index into the caller's lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.UnitResponseDatabase;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Numerics;
using MELVENIX.Sesam.RecTool.HydSim;
using MELVENIX.Sesam.RecTool.HydSim.Interfaces;
using MELVENIX.Sesam.RecTool.Fourier;
using MELVENIX.Sesam.RecTool.Parsers;
using MELVENIX.Sesam.RecTool.Commons;
using MELVENIX.Sesam.RecTool.Interpolation;


namespace MELVENIX.Sesam.RecTool.RecTool1 {
    /// <summary>
    /// Convert database of unit response into load time series and load function. Also does the FFT.
    /// </summary>
    public partial class RecToolTimeSteps : IDisposable
    {
        private IUnitResponseDatabases unitResponseDatabases;
        private IWaveResponseAccumulator waveResponseAccumulator;
        private NodalForceSummer nodalForceSummer;

        private readonly bool useFFT;
        private readonly bool useGPU;

        private readonly RecToolInput input;
        private readonly RecToolWorkflowInput workflowInput;
        /// <summary>
        /// Kept in step with iDftDisplacement: each setup method appends to both lists, so the same
        /// position in either list refers to the same load.
        /// </summary>
        private readonly List<IInverseFourierTransformer> iDftReaction = new();
        private readonly List<IInverseFourierTransformer> iDftDisplacement = new();
        private readonly ILogger logger;
        private bool initialized = false;
        /// <summary>
        /// Scratch array with one slot per degree of freedom; being thread-static, each thread sees
        /// its own copy.
        /// </summary>
        [ThreadStatic]
        private static double[] responseStatic;
        private readonly RecToolLoadManager loadManager;
        /// <summary>
        /// If available, return meta information about the wave spectra used to calculate time series.
        /// </summary>
        private IWaveComponents waveComponentProvider { get; set; }
        private readonly object lockObject = new object();

        /// <summary>
        /// Returns meta information about the time series, including the time step, time range, and so on.
        /// </summary>
        public TimeSeriesMetaData TimeSeriesMetaData { get; private set; }
        /// <summary>
        /// Returns metadata about the wave spectra used to calculate time series.
        /// </summary>
        public WaveComponentInfo WaveComponentInfo { get => waveComponentProvider?.WaveComponentInfo; }

        /// <summary>
        /// See <see cref="RecTool"/> for documentation and for how to create an instance.
        /// </summary>
        public RecToolTimeSteps(RecToolLoadManager loadManager, IUnitResponseDatabases databases, RecToolInput input, RecToolWorkflowInput workflowInput = null, ILogger logger = null) {
            this.input = input;
            this.workflowInput = workflowInput ?? new RecToolWorkflowInput();
            this.logger = logger ?? NullLogger.Instance;
            this.useFFT = input.UseFFTOnTimeSeriesTransform;
            this.useGPU = input.AllowGPU || this.workflowInput.GPU;
            this.loadManager = loadManager;
            unitResponseDatabases = databases;
        }

        public void Dispose() {
            waveResponseAccumulator?.Dispose();
        }

        /// <summary>
        /// Initialize the instance for fast performance, based on the data available in <see cref="unitResponseDatabases"/>.
        /// This should be called after a complete load definition has been created. It is allowed to modify the loads after calling this,
        /// but you cannot add a different type of load afterwards (such as o add a load type which was not available when
        /// calling initialize).
        /// </summary>
        public void Initialize() {
            // Because the field is thread-static, this allocates only the copy for the thread
            // calling Initialize.
            if (responseStatic == null) {
                responseStatic = new double[6];
            }

            lock (lockObject) {

                if (this.initialized) {
                    throw new Exception("Initialization can only happen once.");
                }

                if (!unitResponseDatabases.Initialized) {
                    throw new Exception("No unit response database has been attached.");
                }

                // The metadata must be set before the radiation and diffraction setup, because
                // those steps read StepSize and NumberOfSamples from it.
                InitializeNodalForceSummer();
                    
                TimeSeriesMetaData = MELVENIX.Sesam.RecTool.RecTool1.TimeSeriesMetaData.GetMetaData(loadManager.ComputationTimes);
                InitializeRadiationLoads();
                // The flag is set before the diffraction setup, so a second call throws even if
                // that setup fails.
                this.initialized = true;
                InitializeDiffractionLoads();
            }
        }

        private void InitializeNodalForceSummer() {
            if (!unitResponseDatabases.HasNodalResponse) {
                return;
            }
            // The third argument is the number of columns per node, the product of DOFs per node
            // and result cases; for example, 6 DOFs and 3 result cases give 18.
            nodalForceSummer = new NodalForceSummer(
                loadManager.GetNumberOfOutputTimeSteps(),
                loadManager.FirstTimeIndexOutput,
                unitResponseDatabases.GetUnitNodalResponse().NumberOfDofsPerNode * unitResponseDatabases.GetUnitNodalResponse().GetNumberOfResultCases(),
                loadManager.ComputationTimes.Length
            );

            if (!this.useGPU) {
                return;
            }

            // Only signals of type SesamNodalLoads are registered for GPU summation; any other
            // nodal force provider is left to the summer's default path.
            var loadParsers = loadManager.NodalForces;
            foreach (var loadImpl in loadParsers) {
                if (loadImpl.signal is SesamNodalLoads) {
                    nodalForceSummer.PreferGPUForThisForceProvider(loadImpl.signal, unitResponseDatabases.GetNodalIndexationInformation());
                }
            }
        }

        private void InitializeDiffractionLoads() {
            // Wave elevation takes precedence: if both elevation and wave components are selected,
            // only the elevation path is set up.
            if (loadManager.IsWaveElevationDefinedAndSelected) {
                InitializeWaveElevationDiffraction();
                return;
            }

            if (loadManager.IsWaveComponentsDefinedAndSelected) {
                InitializeWaveComponentDiffraction();
            }
        }

        /// <summary>
        /// Picks how the wave components are computed. Without FFT, plain components are always
        /// returned. With FFT, the components must come from an FFT, meaning equally spaced
        /// frequencies, or this throws. Drift motion correction falls back to plain components.
        /// Otherwise the components are fitted to the metadata step size and sample count.
        /// </summary>
        private IWaveComponents ResolveWaveComponents(MELVENIX.Sesam.RecTool.Parsers.WaveComponentProvider provider) {
            if (!this.useFFT) {
                return provider.CalculateWaveComponents();
            } else {
                if (!provider.IsWaveComponentsDefinedAsFFTComponents) {
                    throw new Exception("Use of FFT for wave components is requested, but wave components are not the result of an FFT. Frequencies are not equally spaced.");
                }

                if (loadManager.IsDriftMotionCorrectionDefinedAndSelected) {
                    return provider.CalculateWaveComponents();
                }

                return provider.CalculateWaveComponentsFFT
                    (this.TimeSeriesMetaData.StepSize, this.TimeSeriesMetaData.NumberOfSamples);
            }
        }

        /// <summary>
        /// Adds each load's contribution at stepIndex: the displacement transformers write only
        /// into nodalDisplacements and the reaction transformers only into nodalReactions. Empty
        /// transformer lists leave both unchanged.
        /// </summary>
        private void AccumulateDiffractionResponses(
            int stepIndex,
            List<double[]> nodalDisplacements,
            List<double[]> nodalReactions
        ) {
            foreach (var iDft in iDftDisplacement) {
                this.AddResponseComplexLoads(iDft, nodalDisplacements, stepIndex);
            }

            foreach (var iDft in iDftReaction) {
                this.AddResponseComplexLoads(iDft, nodalReactions, stepIndex);
            }
        }

        /// <summary>
        /// Skipped unless the workflow asks for time stepping. The frequency signal is placed on
        /// the real FFT frequency grid built from the metadata's sample count and step size. The
        /// database's own frequencies in Hz are passed alongside its cached data, and the
        /// interpolation settings from the input govern how the two grids meet.
        /// </summary>
        private void InitializeComplexLoadTimeStepping(Complex[] frequencySignal, IUnitResponseDatabaseComplex unitDB) {
            if (!this.workflowInput.InitializeForTimeStepping) {
                return;
            }

            var interpolationSpecification = RecToolUtilities.GetInterpolationSpecification(this.input);

            var frequencies = FastFourierTransformer.GetFrequenciesReal(TimeSeriesMetaData.NumberOfSamples, TimeSeriesMetaData.StepSize);
            // Both transformers get the same signal and grid; they differ only in taking cached
            // unit displacements or cached unit reactions from the database.
            iDftDisplacement.Add(new InverseFourierTransformer(TimeSeriesMetaData.NumberOfSamples, interpolationSpecification, this.workflowInput.MultithreadedReconstruction));
            var dft = this.iDftDisplacement.Last();
            dft.InitReal(frequencySignal, frequencies, unitDB.GetCachedUnitResponse(), unitDB.GetFrequenciesHz().ToArray());
            
            iDftReaction.Add(new InverseFourierTransformer(TimeSeriesMetaData.NumberOfSamples, interpolationSpecification, this.workflowInput.MultithreadedReconstruction));
            dft = this.iDftReaction.Last();
            dft.InitReal(frequencySignal, frequencies, unitDB.GetCachedUnitReactions(), unitDB.GetFrequenciesHz().ToArray());
        }

        /// <summary>
        /// Unlike the FFT-grid path, this uses the wave component set's own coefficients and
        /// frequencies, with a transform length N supplied by the caller.
        /// </summary>
        private void InitializeForUnitWaveComponentResponse(IWaveComponents waveComponents, IUnitResponseDatabaseComplex unitDB, int N) {
            var interpolationSpecification = RecToolUtilities.GetInterpolationSpecification(input);
            if (workflowInput.InitializeForTimeStepping) {
                // Only a single set is accepted because the transformers are set up from the first
                // set alone; any other count, including zero, throws.
                if (waveComponents.WaveComponentSets.Count != 1) {
                    throw new Exception("Multiple wave component sets / headings is not yet supported when initializing for time stepping.");
                }
                
                iDftDisplacement.Add(new InverseFourierTransformer(N, interpolationSpecification, this.workflowInput.MultithreadedReconstruction));
                var dft = this.iDftDisplacement.Last();
                dft.InitReal(waveComponents.WaveComponentSets.First().Coefficients, waveComponents.WaveComponentSets.First().FrequenciesHz, unitDB.GetCachedUnitResponse(), unitDB.GetFrequenciesHz().ToArray());
                iDftReaction.Add(new InverseFourierTransformer(N, interpolationSpecification, this.workflowInput.MultithreadedReconstruction));
                dft = this.iDftReaction.Last();
                dft.InitReal(waveComponents.WaveComponentSets.First().Coefficients, waveComponents.WaveComponentSets.First().FrequenciesHz, unitDB.GetCachedUnitReactions(), unitDB.GetFrequenciesHz().ToArray());
            }
        }
    }
}
