using System.Numerics;
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.Fourier;
using MELVENIX.Sesam.RecTool.Interpolation;
using MELVENIX.Sesam.RecTool.Parsers;

namespace MELVENIX.Sesam.RecTool.RecTool1 {
    /// <summary>
    /// The complex (frequency-domain) loads of time stepping: the motions against the unit motion responses and the
    /// waves against the unit wave response, each evaluated one time step at a time.
    /// </summary>
    public partial class RecToolTimeSteps {
        private void InitializeRadiationLoads() {
            if (!unitResponseDatabases.HasMotionResponse || !loadManager.IsMotionDefinedAndSelected) {
                return;
            }
            var motions = loadManager.HydrodynamicSimulation.MotionData;
            for (int i = 0; i < unitResponseDatabases.NumberOfUnitMotionResponses; i++) {
                InitializeComplexLoadTimeStepping(ComputeSpectrum(motions.GetSignal(i)), unitResponseDatabases.GetUnitMotionResponse(i));
            }
        }

        private void InitializeWaveElevationDiffraction() {
            if (!unitResponseDatabases.HasWaveResponse) {
                return;
            }
            var simulation = loadManager.HydrodynamicSimulation;
            var unitDB = unitResponseDatabases.GetUnitWaveResponse();
            // The unit wave response is read at the wave directions around the heading of the wave elevation.
            unitDB.SetRelevantHeadingIndices(InterpolationHelpers.GetIndicesInPeriodicInterpolation(unitDB.GetWaveDirections(), [simulation.GetHeadingDeg() ?? 0.0]));
            InitializeComplexLoadTimeStepping(ComputeSpectrum(simulation.WaveElevationData.GetSignal()), unitDB);
        }

        private void InitializeWaveComponentDiffraction() {
            if (!unitResponseDatabases.HasWaveResponse) {
                return;
            }
            var provider = new WaveComponentProvider(loadManager.HydrodynamicSimulation.WaveComponentsData, input.FFTDeltaFrequencyTolerance);
            waveComponentProvider = provider;
            InitializeForUnitWaveComponentResponse(ResolveWaveComponents(provider), unitResponseDatabases.GetUnitWaveResponse(), TimeSeriesMetaData.NumberOfSamples);
        }

        /// <summary>
        /// Adds the response of one complex load at output step <paramref name="stepIndex"/> to the nodes' six components.
        /// </summary>
        private void AddResponseComplexLoads(IInverseFourierTransformer iDft, List<double[]> responses, int stepIndex) {
            double[] values = iDft.Compute(stepIndex + loadManager.FirstTimeIndexOutput);
            double loadFactor = input.LoadFactorDynamic;
            for (int i = 0; i < values.Length && i / 6 < responses.Count; i++) {
                responses[i / 6][i % 6] += values[i] * loadFactor;
            }
        }

        private Complex[] ComputeSpectrum(IEnumerable<double> signal) =>
            FourierHelpers.ComputeFFT(signal.ToArray(), loadManager.ComputationTimes, input.WindowFunctionType, input.WindowFunctionParameter, false, string.Empty);
    }
}
