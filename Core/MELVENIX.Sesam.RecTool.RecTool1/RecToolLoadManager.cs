using MELVENIX.Sesam.RecTool.HydSim.Interfaces;
using MELVENIX.Sesam.RecTool.RecTool1;
using MELVENIX.Sesam.RecTool.RecTool1.SimulationReaders;
using MELVENIX.Sesam.RecTool.Parsers;
using MELVENIX.Sesam.RecTool.Sif;
using MELVENIX.Sesam.RecTool.HydSim;
using MELVENIX.Sesam.RecTool.UnitResponseDatabase;
using MELVENIX.Sesam.RecTool.Commons;
using MELVENIX.Sesam.RecTool.Core;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace MELVENIX.Sesam.RecTool.RecTool1
{
    public partial class RecToolLoadManager : IDisposable
    {
        private IHydrodynamicSimulation? hydrodynamicSimulation;
        private IUnitResponseDatabases unitResponseDatabases = null!;
        private double[]? timesComputation;
        private int firstTimeIndexOutput;
        private int lastTimeIndexOutput;
        private readonly RecToolInput input;
        private ILogger logger;
        private bool initialized;
        private INodeNumberLocator? nodeNumberLocator;
        private double[]? outputTimesCache;
        private List<IInitializableSignal> initializableSignals = new List<IInitializableSignal>();
        private List<NodalForce> nodalForces = new List<NodalForce>();

        public RecToolLoadManager(RecToolInput input, ILogger? logger = null)
        {
            this.input = input;
            CsvFilePrefix = input.CsvFilePrefix;
            this.logger = logger ?? NullLogger.Instance;
        }

        public string CsvFilePrefix { get; set; } = string.Empty;

        /// <summary>
        /// Indicates if the input wave signals are specified.
        /// </summary>
        public bool IsWaveDefinedAndSelected
        {
            get
            {
                return IsWaveElevationDefinedAndSelected || IsWaveComponentsDefinedAndSelected;
            }
        }

        public IList<NodalForce> NodalForces
        {
            get { return nodalForces; }
        }

        public void InitializeHydrodynamicSimulation(RecToolInputFiles recToolInputFiles)
        {
            IHydrodynamicSimulation hydrodynamicSimulation =
                HydrodynamicSimulationFactory.Create(input, recToolInputFiles, logger);
            this.hydrodynamicSimulation = hydrodynamicSimulation;
        }

        /// <summary>
        /// Both output indices are inclusive, so indices 5 to 14 give 10 steps.
        /// </summary>
        public int GetNumberOfOutputTimeSteps() => 1 + lastTimeIndexOutput - firstTimeIndexOutput;

        public IHydrodynamicSimulation HydrodynamicSimulation => hydrodynamicSimulation!;

        /// <summary>
        /// Sets the computation times based on the user settings and information from signal files.
        /// </summary>
        public void SetComputationTimes(double timeInitial, double deltaT, int numberOfSteps)
        {
            // rebuild the computational time base if this method is called subsequently
            // to accommodate the most restrictive case
            if (timesComputation == null || timesComputation.Length == 0)
            {
                // register the time base in the instance
                timesComputation = ParserHelpers.GetSequence(timeInitial, deltaT, numberOfSteps).ToArray();
                return;
            }
            // Any later call must describe the same time base as the first one. The step size is
            // checked by relative error, so the first time base must have a nonzero step size.
            double deltaT0 = timesComputation.GetStepSize();
            // For example, with a first step of 0.1 s, a later step of 0.10000005 s is accepted
            // and a later step of 0.1001 s throws.
            if (Math.Abs(deltaT0 - deltaT) / deltaT0 > 1e-6)
                throw new InvalidOperationException("The specified time steps are not consistent. Not sufficiently close Delta T.");
            if (timesComputation.Length != numberOfSteps)
                throw new InvalidOperationException("The specified time steps are not consistent. Different number of steps.");
            if (!timesComputation[0].AlmostEqual(timeInitial, 1e-6, 1e-12))
                throw new InvalidOperationException("The specified time steps are not consistent. Different initial time.");
            // The final time is derived as timeInitial + deltaT * (numberOfSteps - 1). For
            // example, 0 + 0.1 * (101 - 1) = 10 s.
            if (!timesComputation[^1].AlmostEqual(timeInitial + deltaT * (numberOfSteps - 1), 1e-6, 1e-12))
                throw new InvalidOperationException("The specified time steps are not consistent. Different final time.");
        }

        /// <summary>
        /// The last computed time step, included in the output if within defined output range.
        /// </summary>
        public int LastTimeIndexOutput => lastTimeIndexOutput;

        /// <summary>
        /// The first computed time step, included in the output if within the defined output range.
        /// </summary>
        public int FirstTimeIndexOutput => firstTimeIndexOutput;

        /// <summary>
        /// The list of times associated with the computed response.
        /// </summary>
        public double[] ComputationTimes => timesComputation!;

        /// <summary>
        /// Returns the output times.
        /// </summary>
        public IEnumerable<double> GetOutputTimes()
        {
            if (!initialized)
            {
                throw new InvalidOperationException("The instance has not been initialized.");
            }

            // The cached array is shared between callers. Once it is set, it is returned unchanged
            // on every call.
            double[]? cachedOutputTimes = Volatile.Read(ref outputTimesCache);
            if (cachedOutputTimes is not null)
            {
                return cachedOutputTimes;
            }

            var outputTimes = new double[GetNumberOfOutputTimeSteps()];
            Array.Copy(
                timesComputation!,
                firstTimeIndexOutput,
                outputTimes,
                0,
                outputTimes.Length);

            // Only the first of several concurrent builders stores its array. Every caller then
            // returns that stored array, so all callers see the same instance.
            Interlocked.CompareExchange(ref outputTimesCache, outputTimes, null);
            return outputTimesCache!;
        }

        /// <summary>
        /// Disposes all resources, including file streams.
        /// </summary>
        public void Dispose()
        {
            // Only signals that implement IDisposable are disposed. Other resources held by this
            // instance are not touched here.
            foreach (var nodalForce in nodalForces)
            {
                if (nodalForce.signal is IDisposable df)
                {
                    df.Dispose();
                }
                if (nodalForce.staticCorrection is IDisposable ds)
                {
                    ds.Dispose();
                }
            }
        }

        /// <summary>
        /// Verifies that all nodes are part of the FEM model.
        /// </summary>
        private void VerifyNodesExist(IEnumerable<int> nodeNumbers)
        {
            if (unitResponseDatabases.HasNodalIndexationInformation)
            {
                unitResponseDatabases.GetNodalIndexationInformation().VerifyNodesExist(nodeNumbers);
            }
            else
            {
                throw new Exception("Unable to determine indexation of precomputed unit-node responses. Verify that a valid ResponseDatabase.json metadata file is provided.");
            }
        }

        /// <summary>
        /// Attaches a nodal force signal (by file name) and an optional static force signal (by file name)
        /// for the sake of correction of (the mean of the) actual nodal forces.
        /// </summary>
        /// <param name="forceFile">The file name of the Morison load signal.</param>
        /// <param name="staticCorrectionFile">A file name with a static force correction signal, or null if not applicable. 
        /// Suitable to use when global Morison loads are present.</param>
        /// <param name="ti">The initial time of the load signal (not the static correction signal).</param>
        /// <param name="dt">The time step of the load signal (not the static correction signal).</param>
        /// <param name="N">The length of the load signal (not the static correction signal).</param>
        private void AttachMorisonLoads(string forceFile, string staticCorrectionFile, double ti, double dt, int N)
        {
            if (dt <= 0)
            {
                throw new Exception("When specifying a time range for Morison loads, the time step size must be positive.");
            }
            if (N <= 0)
            {
                throw new Exception("When specifying a time range for Morison loads, the number of time steps must be positive.");
            }
            SesamNodalLoads signal = CreateMorisonSignal(forceFile, ti, dt, N);
            // The entry is added before the node checks. If a check throws, the signal still sits
            // in the list, so Dispose still reaches it.
            NodalForce dn = new NodalForce("Morison", signal, Array.Empty<int>(), null, Array.Empty<int>());
            nodalForces.Add(dn);
            // Verify nodes exist in model
            VerifyNodesExist(signal.GetLoadedEntities());
            // Get permutation for indexing of nodes based on the precomputed unit-response databases
            int[] signalNodePermutation = unitResponseDatabases.GetNodalIndexationInformation().GetNodeIndices(signal.GetLoadedEntities()).ToArray();
            dn.signalNodePermutation = signalNodePermutation;
            // The static correction signal is not added here. It is initialized later against the
            // final computation interval.
            initializableSignals.Add(signal); // make sure the Morison force time signal is initialized
            if (!string.IsNullOrEmpty(staticCorrectionFile))
            {
                SesamNodalLoads correctionSignal = CreateMorisonSignal(staticCorrectionFile, ti, dt, N);
                dn.staticCorrection = correctionSignal;
                VerifyNodesExist(correctionSignal.GetLoadedEntities());
                int[] correctionNodePermutation = unitResponseDatabases.GetNodalIndexationInformation().GetNodeIndices(correctionSignal.GetLoadedEntities()).ToArray();
                dn.staticCorrectionNodePermutation = correctionNodePermutation;
            }
            nodalForces[nodalForces.Count - 1] = dn;
        }

        /// <summary>
        /// Initializes local input parser, such as wave component files.
        /// </summary>
        private void Initialize()
        {
            // Test if initialization has already been called
            if (initialized)
            {
                throw new Exception("Initialization can only happen once.");
            }
            // Ensure various instances have been attached
            if (!unitResponseDatabases.Initialized)
            {
                throw new Exception("No initialized unit response database has been attached.");
            }

            // The simulation's signals are appended after any nodal force signals attached
            // earlier, so every signal takes part in the common time range.
            this.initializableSignals.AddRange(this.hydrodynamicSimulation!.DefinedTimeDomainSignals);

            // Initialization stays unmarked when this fails, which means GetOutputTimes keeps
            // throwing.
            if (!InitializeTdParsers())
            {
                throw new Exception("Initialization failed. No information about time history length provided. Are time-domain motions, waves, forces provided? A wave-component representation must be given in combination with forces and/or motions.");
            }
            initialized = true;
        }

        private void AdjustStartAndEndTimes(ref double ti, ref double tf, IInitializableSignal parser)
        {
            // A null parser leaves the range unchanged.
            if (parser == null)
            {
                return;
            }

            // get valid time range of both the time signal parsers
            ti = Math.Max(ti, parser.GetInitialTime());
            // Taking the latest start and the earliest end gives the overlap of all signals. For
            // example, signals covering [0, 100] and [5, 80] give [5, 80].
            tf = Math.Min(tf, parser.GetFinalTime());
        }

        private void InitializeTdParser(double ti, double tf, double eps, IInitializableSignal parser)
        {
            if (parser == null)
            {
                return;
            }

            // apply valid time range to both signal parsers
            // add a "margin" for potential window effects artificiallly introduced due to truncation when free decay analysys is applied
            parser.Initialize(ti - eps, tf + eps);
        }

        /// <summary>
        /// Initializes time-domain parsers of wave elevation, force and position signals.
        /// Adjusts the time domain range of all time signals to the interval common to all of them.
        /// A time offset is applied to time signals to avoid window effects.
        /// </summary>
        private bool InitializeTdParsers()
        {
            // eps starts at 1 ms and is lowered to 20 % of the finest finite step. For example, a
            // step of 0.002 s gives eps = 0.0004 s.
            double eps = 0.001;// in seconds time offset to avoid windowing effects

            // choose our default time step as the finest of the time steps of all of the signals to be used.
            foreach (IInitializableSignal i in this.initializableSignals)
            {
                double deltaT = i.GetDeltaT();
                // A non-finite step, such as infinity or NaN, is skipped so it cannot change eps.
                if (double.IsFinite(deltaT))
                {
                    // relax to avoid numerical effects in interpolations
                    eps = Math.Min(eps, 0.2 * deltaT);
                }
            }

            // The range starts from these limits and is narrowed by every signal. With no signals
            // it stays at these limits and no computation times are set.
            double initialTime = InitialLowerIgnoreLimit;
            double finalTime = InitialUpperIgnoreLimit;
            // find the smallest interval that confines all of the signals
            foreach (IInitializableSignal parser in this.initializableSignals)
            {
                AdjustStartAndEndTimes(ref initialTime, ref finalTime, parser);
            }

            foreach (IInitializableSignal parser in this.initializableSignals)
            {
                InitializeTdParser(initialTime, finalTime, eps, parser);
                // Every initialized signal must produce the same time base. Otherwise
                // SetComputationTimes throws on the first mismatch.
                SetComputationTimes(parser.GetInitialTime(), parser.GetDeltaT(), parser.GetNumberOfTimeInstants());
            }

            // this needs to be done after the other time signals have been initialized
            InitializeStaticCorrections(eps);

            ApplyNodalForcesFilter();

            // With no signals, the time base is never set, and this reports failure.
            if (timesComputation == null || timesComputation.Length < 1)
            {
                return false; // not enough information to do a reconstruction
            }

            // The output range is computed only when a time base exists.
            ComputeOutputTimeRange(0.001);
            return true;
        }

        /// <summary>
        /// Initializes all static correction signals once the main time signals have been sampled.
        /// </summary>
        private void InitializeStaticCorrections(double eps)
        {
            foreach (NodalForce nodalForce in nodalForces)
            {
                ITimeDomainForce? timeSignal = nodalForce.staticCorrection;
                if (timeSignal is not null)
                {
                    // Each correction node must also be loaded by its total force signal,
                    // otherwise an ArgumentException is thrown.
                    var loadedNodes = nodalForce.signal.GetLoadedEntities().ToHashSet();
                    if (timeSignal.GetLoadedEntities().Any(node => !loadedNodes.Contains(node)))
                    {
                        throw new ArgumentException($"Static {nodalForce.name} correction contains nodes absent from its total force source.");
                    }
                    // The correction may start or end at most eps beyond the computation interval.
                    // For example, a correction starting at 0.0005 s is accepted for computation
                    // times starting at 0 s with eps = 0.001 s.
                    if (timeSignal.GetInitialTime() > timesComputation![0] + eps || timeSignal.GetFinalTime() < timesComputation![^1] - eps)
                    {
                        throw new ArgumentException($"Static {nodalForce.name} correction must cover the computation interval.");
                    }
                    // apply valid time range to both signal parsers
                    // add a "margin" for potential window effects artificiallly introduced due to truncation when free decay analysys is applied
                    timeSignal.Initialize(timesComputation![0] - eps, timesComputation![^1] + eps);
                    // The resampled correction must match the main time base exactly, otherwise an
                    // InvalidOperationException is thrown.
                    SetComputationTimes(timeSignal.GetInitialTime(), timeSignal.GetDeltaT(), timeSignal.GetNumberOfTimeInstants());
                }
            }
        }
    }
}
