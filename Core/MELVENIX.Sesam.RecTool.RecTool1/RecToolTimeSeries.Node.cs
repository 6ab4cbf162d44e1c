using System.Numerics;
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.Fourier;
using MELVENIX.Sesam.RecTool.Parsers;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.RecTool.RecTool1 {
    /// <summary>
    /// The response of one node: the static response, the responses to the nodal forces, to the motions (unit motion
    /// responses through the inverse FFT of the motion signals) and to the waves, superposed.
    /// </summary>
    public partial class RecToolTimeSeries {
        /// <summary>
        /// Fills <paramref name="timeSeries"/> (one array of six components per output time step) with the response of
        /// the node at <paramref name="nodeIndex"/> in the unit response databases.
        /// </summary>
        /// <returns>True if successful.</returns>
        private bool TryGetTimeSeriesForNode<TSelector>(int internalNodeNumber, int nodeIndex, List<double[]> timeSeries) where TSelector : INodeResponseSelector {
            ValidateInitialized();
            try {
                EnsureBuffers();
                ClearTimeSeries(ref timeSeries);
                double loadFactorDynamic = input.LoadFactorDynamic;

                if (input.IncludeStaticResponse && unitResponseDatabases.HasStaticResponse
                    && TSelector.TryFillStaticResponse(unitResponseDatabases.GetStaticResponse(), nodeIndex, responseStatic)) {
                    AddStaticResponse(timeSeries, responseStatic, input.LoadFactorStatic);
                }

                if (unitResponseDatabases.HasNodalResponse && loadManager.NodalForces.Count > 0) {
                    TSelector.FillUnitResponse(unitResponseDatabases.GetUnitNodalResponse(), nodeIndex, bufferRealUnitResponse);
                    foreach (NodalForce nodalForce in loadManager.NodalForces) {
                        nodalForceSummer.AddResponseFromForcesToTimeSeries(bufferRealUnitResponse, timeSeries, loadFactorDynamic, nodalForce.signal, nodalForce.signalNodePermutation);
                        // The static part of the forces is in the static response already: it is taken out again,
                        // as the explicit static correction signal or as the mean of the forces.
                        if (nodalForce.staticCorrection is not null) {
                            nodalForceSummer.AddResponseFromForcesToTimeSeries(bufferRealUnitResponse, timeSeries, -loadFactorDynamic, nodalForce.staticCorrection, nodalForce.staticCorrectionNodePermutation);
                        } else if (input.ApplyMeanNodalForcesStaticCorrection) {
                            nodalForceSummer.AddResponseFromMeanForcesToTimeSeries(bufferRealUnitResponse, timeSeries, -loadFactorDynamic, nodalForce.signal, nodalForce.signalNodePermutation);
                        }
                    }
                }

                if (iFFTMotion.Count > 0) {
                    double[][] buffer = TSelector.FftBuffer;
                    for (int i = 0; i < iFFTMotion.Count; i++) {
                        TSelector.FillUnitMotionResponse(unitResponseDatabases.GetUnitMotionResponse(i), nodeIndex, bufferMotionUnitResponse);
                        AddResponseFFT(iFFTMotion[i], 0, loadFactorDynamic, bufferMotionUnitResponse, buffer);
                    }
                    RecToolUtilities.ComputeIFFTAndAddToTimeSeries(TimeSeriesMetaData.NumberOfSamples, buffer, timeSeries,
                        GetNumberOfOutputTimeSteps(), loadManager.FirstTimeIndexOutput, loadManager.ComputationTimes, ndofs: 6);
                }

                if (waveResponseAccumulator is not null) {
                    TSelector.AddWaveResponse(waveResponseAccumulator, nodeIndex, timeSeries, loadFactorDynamic);
                }
                return true;
            } catch (Exception e) {
                logger.LogWarning("Time series for node {Node} could not be reconstructed: {Message}", internalNodeNumber, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Adds the frequency-domain response (one array of complex amplitudes over the response frequencies per
        /// component), scaled by <paramref name="loadFactor"/>, times the accumulator's input spectrum to the FFT
        /// buffers <paramref name="buffer"/> from component <paramref name="idim"/> on.
        /// </summary>
        private void AddResponseFFT(IFrequencyDomainResponseAccumulator accumulator, int idim, double loadFactor, Complex[][] response, double[][] buffer) {
            if (loadFactor == 0) {
                return;
            }
            Complex[][] scaled = loadFactor == 1.0 ? response : response.Select(r => r.Select(v => v * loadFactor).ToArray()).ToArray();
            accumulator.AddResponse(scaled, unitResponseDatabases.GetResponseFrequencies(), buffer[idim..(idim + response.Length)], interpolationSmoothingConfiguration);
        }

        /// <summary>
        /// Adds the load sum of the wave loads.
        /// </summary>
        private void TryFillWave(List<double[]> timeSeries) {
            waveResponseAccumulator?.AddResponseLoadSum(timeSeries, input.LoadFactorDynamic);
        }

        /// <summary>
        /// One inverse FFT per unit motion response, with the spectrum of its motion signal.
        /// </summary>
        private void InitializeMotionResponse() {
            if (!unitResponseDatabases.HasMotionResponse || !loadManager.IsMotionDefinedAndSelected) {
                return;
            }
            var motions = loadManager.HydrodynamicSimulation.MotionData;
            for (int i = 0; i < unitResponseDatabases.NumberOfUnitMotionResponses; i++) {
                InitializeForUnitMotionResponse(ComputeSpectrum(motions.GetSignal(i)));
            }
        }

        /// <summary>
        /// The wave response: from the wave elevation (its spectrum at the simulation's heading) or from the wave components.
        /// </summary>
        private void InitializeWaveResponse() {
            if (!unitResponseDatabases.HasWaveResponse) {
                return;
            }
            var simulation = loadManager.HydrodynamicSimulation;
            if (loadManager.IsWaveElevationDefinedAndSelected) {
                ValidateForWaveElevation();
                if (!workflowInput.InitializeForTimeSeries) {
                    return;
                }
                waveResponseAccumulator = new WaveComponentFFTReconstructor(unitResponseDatabases, ComputeSpectrum(simulation.WaveElevationData.GetSignal()),
                    simulation.GetHeadingDeg() ?? 0.0, RecToolUtilities.GetInterpolationSpecification(input), GetNumberOfOutputTimeSteps(),
                    loadManager.FirstTimeIndexOutput, loadManager.ComputationTimes, input.WindowFunctionType);
            } else if (loadManager.IsWaveComponentsDefinedAndSelected) {
                var provider = new WaveComponentProvider(simulation.WaveComponentsData, input.FFTDeltaFrequencyTolerance);
                waveComponentProvider = provider;
                bool fft = useFFT && provider.IsWaveComponentsDefinedAsFFTComponents && !loadManager.IsDriftMotionCorrectionDefinedAndSelected;
                InitializeForUnitWaveComponentResponse(fft
                    ? provider.CalculateWaveComponentsFFT(TimeSeriesMetaData.StepSize, TimeSeriesMetaData.NumberOfSamples)
                    : provider.CalculateWaveComponents());
            }
        }

        private Complex[] ComputeSpectrum(IEnumerable<double> signal) =>
            FourierHelpers.ComputeFFT(signal.ToArray(), loadManager.ComputationTimes, input.WindowFunctionType, input.WindowFunctionParameter, false, string.Empty);
    }
}
