using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.Parsers;
using MELVENIX.Sesam.RecTool.Sif;
using MELVENIX.Sesam.RecTool.UnitResponseDatabase;

namespace MELVENIX.Sesam.RecTool.RecTool1
{
    /// <summary>
    /// The load definition: which signals of the hydrodynamic simulation are used, the nodal forces attached to the unit
    /// responses, and the computation and output time ranges.
    /// </summary>
    public partial class RecToolLoadManager
    {
        /// <summary>
        /// Motions are given by the simulation and selected in the input.
        /// </summary>
        public bool IsMotionDefinedAndSelected => input.IncludeMotionResponse && hydrodynamicSimulation is { IsMotionDataDefined: true };

        /// <summary>
        /// A wave elevation is given by the simulation and selected for the diffraction (wave) response.
        /// </summary>
        public bool IsWaveElevationDefinedAndSelected => input.IncludeWaveResponse && input.UseWaveElevationForDiffraction && hydrodynamicSimulation is { IsWaveElevationDataDefined: true };

        /// <summary>
        /// Wave components are given by the simulation and the wave response is selected.
        /// </summary>
        public bool IsWaveComponentsDefinedAndSelected => input.IncludeWaveResponse && hydrodynamicSimulation is { IsWaveComponentDataDefined: true };

        /// <summary>
        /// Drift motions are given by the simulation and the drift motion correction of the wave response is selected.
        /// </summary>
        public bool IsDriftMotionCorrectionDefinedAndSelected => input.IncludeWaveResponseDriftMotionCorrection && hydrodynamicSimulation is { IsDriftMotionDataDefined: true };

        /// <summary>
        /// The load factor of each static response case, in the order of the static responses.
        /// </summary>
        public double[] StaticLoadFactors => [input.LoadFactorStatic];

        /// <summary>
        /// Computation times below this limit are ignored: the common time range of the signals starts here at the earliest.
        /// </summary>
        private double InitialLowerIgnoreLimit => input.IgnoreComputationForTimesSmallerThan;

        /// <summary>
        /// Computation times above this limit are ignored: the common time range of the signals ends here at the latest.
        /// </summary>
        private double InitialUpperIgnoreLimit => input.IgnoreComputationForTimesLargerThan;

        /// <summary>
        /// Builds the load definition from the input files against the attached unit response databases: the
        /// hydrodynamic simulation, its nodal forces (with their static correction) and the Morison loads. Then all
        /// signals are initialized on their common time range.
        /// </summary>
        /// <param name="recToolInputFiles">The input files.</param>
        /// <param name="databases">The attached unit response databases.</param>
        /// <param name="modelFile">The model file (FEM) that locates the loaded nodes.</param>
        public void InitializeLoads(RecToolInputFiles recToolInputFiles, IUnitResponseDatabases databases, string modelFile)
        {
            unitResponseDatabases = databases;
            InitializeHydrodynamicSimulation(recToolInputFiles);
            var transformation = databases.HasMetadata ? databases.GetMetadata().CoordinateSystemTransformation ?? new Transformation3D() : new Transformation3D();
            if (input.IncludeNodalResponse && databases.HasNodalResponse && hydrodynamicSimulation!.IsNodalForceDataDefined)
            {
                nodeNumberLocator ??= new NodeNumberLocator(modelFile, transformation, input.RestrictNodalForcesToNodesOnBeams);
                ITimeDomainForce force = hydrodynamicSimulation.CalculateTimeDomainForces(transformation);
                force.SetLoadedEntities(nodeNumberLocator);
                VerifyNodesExist(force.GetLoadedEntities());
                var nodalForce = new NodalForce("Nodal force", force, GetNodePermutation(force), null!, Array.Empty<int>());
                nodalForces.Add(nodalForce);
                if (hydrodynamicSimulation.IsStaticNodalForceDataDefined)
                {
                    ITimeDomainForce staticForce = hydrodynamicSimulation.CalculateStaticTimeDomainForces(transformation);
                    staticForce.SetLoadedEntities(nodeNumberLocator);
                    VerifyNodesExist(staticForce.GetLoadedEntities());
                    nodalForce.staticCorrection = staticForce;
                    nodalForce.staticCorrectionNodePermutation = GetNodePermutation(staticForce);
                }
            }
            if (input.IncludeMorisonResponse && databases.HasNodalResponse && !string.IsNullOrEmpty(recToolInputFiles.MorisonLoadPath))
            {
                databases.SetModelData(modelFile);
                AttachMorisonLoads(recToolInputFiles.MorisonLoadPath,
                    input.IncludeMorisonStaticCorrectionResponse ? recToolInputFiles.MorisonStaticLoadPath! : null!,
                    recToolInputFiles.MorisonLoadTimeInitial, recToolInputFiles.MorisonLoadTimeDelta, recToolInputFiles.MorisonLoadNumberOfSteps);
            }
            Initialize();
        }

        private int[] GetNodePermutation(ITimeDomainForce force) =>
            unitResponseDatabases.GetNodalIndexationInformation().GetNodeIndices(force.GetLoadedEntities()).ToArray();

        /// <summary>
        /// Reads a Morison load signal (nodal loads on the Sesam loads interface file) on the given time range.
        /// </summary>
        private SesamNodalLoads CreateMorisonSignal(string forceFile, double ti, double dt, int N)
        {
            var parser = new SesamLoadsInterfaceFileParser(forceFile, ti, dt, N, unitResponseDatabases.GetModelData(), input.IgnoreHingesInMorisonElements, logger);
            return new SesamNodalLoads(parser);
        }

        /// <summary>
        /// Low-pass filters the nodal forces (and their static corrections) that can be filtered: at the frequency
        /// given in the input (<see cref="FilterType.Fixed"/>), or at the highest frequency of the unit responses
        /// (<see cref="FilterType.Automatic"/>).
        /// </summary>
        private void ApplyNodalForcesFilter()
        {
            double cutOffFrequency = input.NodalForcesFilterType switch
            {
                FilterType.Fixed => input.NodalForcesFilterUpperLimit,
                FilterType.Automatic when unitResponseDatabases.HasResponseFrequencies => unitResponseDatabases.GetResponseFrequencies().Max(),
                _ => double.NaN
            };
            if (double.IsNaN(cutOffFrequency))
            {
                return;
            }
            foreach (NodalForce nodalForce in nodalForces)
            {
                (nodalForce.signal as IFilterableSignal)?.ApplyLowPassFilter(cutOffFrequency, input.WindowFunctionType, input.WindowFunctionParameter);
                (nodalForce.staticCorrection as IFilterableSignal)?.ApplyLowPassFilter(cutOffFrequency, input.WindowFunctionType, input.WindowFunctionParameter);
            }
        }

        /// <summary>
        /// The output time steps are the computation times within [IgnoreTimesSmallerThan, IgnoreTimesLargerThan],
        /// widened by eps.
        /// </summary>
        private void ComputeOutputTimeRange(double eps)
        {
            double[] times = timesComputation!;
            firstTimeIndexOutput = 0;
            lastTimeIndexOutput = times.Length - 1;
            while (firstTimeIndexOutput < times.Length && times[firstTimeIndexOutput] < input.IgnoreTimesSmallerThan - eps)
            {
                firstTimeIndexOutput++;
            }
            while (lastTimeIndexOutput >= 0 && times[lastTimeIndexOutput] > input.IgnoreTimesLargerThan + eps)
            {
                lastTimeIndexOutput--;
            }
            if (lastTimeIndexOutput < firstTimeIndexOutput)
            {
                throw new Exception("No time step of the input signals lies within the requested output time range.");
            }
        }
    }
}
