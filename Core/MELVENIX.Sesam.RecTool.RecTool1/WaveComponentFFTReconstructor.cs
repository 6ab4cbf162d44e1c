/*
 * Builds time-domain responses from frequency-domain unit responses by weighting them with wave
 * components and applying an inverse FFT. A constructor creates the inverse-FFT accumulators,
 * either one per FFT-defined wave component set or one from a given complex spectrum and heading.
 * It also records which database headings interpolation needs. Each Add method gets the unit
 * response for all headings, scales it by the load factor, and interpolates it over frequency and
 * heading. Every accumulator then adds into a per-DOF buffer, which is transformed and appended to
 * the caller's list. The work buffers are thread-static, so parallel callers sharing one instance
 * keep separate buffers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using MELVENIX.Sesam.RecTool.Commons;
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.Fourier;
using MELVENIX.Sesam.RecTool.Interpolation;
using MELVENIX.Sesam.RecTool.Parsers;
using MELVENIX.Sesam.RecTool.UnitResponseDatabase;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.RecTool.RecTool1
{
    public class WaveComponentFFTReconstructor : IWaveResponseAccumulator
    {
        /// <summary>
        /// Per-DOF rows of FFTBufferSize doubles that the accumulators add into and
        /// ComputeIFFTAndAddToTimeSeries transforms; zeroed by ResetBuffers before each response.
        /// </summary>
        [ThreadStatic]
        private static double[][]? bufferWaveResponse;
        /// <summary>
        /// Indexed [heading][dof][frequency]; holds the load-factor-scaled unit response for the
        /// relevant headings before interpolation.
        /// </summary>
        [ThreadStatic] // Each thread in parallel.foreach will get its own instance of buffers
        private static Complex[][][]? responseForAllDofs;
        /// <summary>
        /// Same layout, filled by the database with one node's unscaled unit reactions or
        /// displacements.
        /// </summary>
        [ThreadStatic]
        private static Complex[][][]? waveResponseBuffer;

        private readonly IUnitResponseDatabases unitResponseDatabases;
        private readonly int numberOfOutputTimeSteps;
        private readonly int firstTimeIndexOutput;
        private readonly double[] timesComputation;
        /// <summary>
        /// Taken from the first accumulator's step count; every accumulator writes into the same
        /// buffer of this size.
        /// </summary>
        private readonly int FFTBufferSize;
        private readonly InterpolationSmoothingConfiguration interpolationSmoothingConfiguration;
        // Set once during construction
        private readonly int[] relevantWaveDirectionIndicesSorted;
        private readonly double[] responseWaveDirections;
        private int numberOfResponseHeadings;
        private int numberOfResponseFrequencies;
        const int numberOfDofsPerEntity = 6;
        /// <summary>
        /// Interpolates over the database headings with a 360° period, so 350° and 10° are treated
        /// as neighbours.
        /// </summary>
        private readonly InterpolationPeriodic interpolationPeriodic;

        // Would probably be preferable to have two different classes for WaveComponentFFTReconstructor, but not sure how to do that while keeping the modular design of using the same instance of the WaveComponentFFTReconstructor for all the different calls
        private List<IFrequencyDomainResponseAccumulator> fftAccumulators = new List<IFrequencyDomainResponseAccumulator>();
        /// <summary>
        /// Parallel to fftAccumulators by index: the flag marks a set with one constant heading,
        /// and the array holds its headings in degrees.
        /// </summary>
        private List<(bool, double[])> fftAccumulatorHeadings = new List<(bool, double[])>();
        /// <summary>
        /// Stays null when the instance is built from a single spectrum.
        /// </summary>
        private readonly IWaveComponents? waveComponents;

        /// <summary>
        /// Shared setup: reads heading and frequency counts from the database and builds the
        /// smoothing configuration and the periodic heading interpolator.
        /// </summary>
        private WaveComponentFFTReconstructor(IUnitResponseDatabases unitResponseDatabases, InterpolationSpecification interpolationSpecification, int numberOfOutputTimeSteps, int firstTimeIndexOutput, double[] timesComputation)
        {
            this.unitResponseDatabases = unitResponseDatabases;
            numberOfResponseHeadings = this.unitResponseDatabases.GetUnitWaveResponse().NumberOfWaveDirections;
            numberOfResponseFrequencies = this.unitResponseDatabases.GetResponseFrequencies().Length;
            interpolationSmoothingConfiguration = InterpolationHelpers.GetSmoothingConfig(this.unitResponseDatabases.GetResponseFrequencies(), interpolationSpecification);
            this.numberOfOutputTimeSteps = numberOfOutputTimeSteps;
            this.firstTimeIndexOutput = firstTimeIndexOutput;
            this.timesComputation = timesComputation;

            responseWaveDirections = this.unitResponseDatabases.GetUnitWaveResponse().GetWaveDirections().ToArray();
            // A single NaN direction would leave the periodic interpolation without a finite grid
            // point, so it is replaced by 0°.
            if (responseWaveDirections != null && responseWaveDirections.Length == 1 && double.IsNaN(responseWaveDirections[0]))
            {
                //set this back to zero (for data from old databases)
                responseWaveDirections[0] = 0.0;
            }
            interpolationPeriodic = new InterpolationPeriodic(responseWaveDirections, null, 360.0);
        }

        public WaveComponentFFTReconstructor( IUnitResponseDatabases unitResponseDatabases, IWaveComponents waveComponents, InterpolationSpecification interpolationSpecification, int numberOfOutputTimeSteps, int firstTimeIndexOutput, double[] timesComputation)
            :this(unitResponseDatabases, interpolationSpecification, numberOfOutputTimeSteps, firstTimeIndexOutput, timesComputation)
        {
            this.waveComponents = waveComponents;
            // Only sets defined as FFT components get an accumulator; if none qualifies, First()
            // in the buffer-size step throws, so at least one such set is required.
            foreach (WaveComponentSet wComponents in waveComponents.WaveComponentSets)
            {
                if (waveComponents.IsWaveComponentsDefinedAsFFTComponents)
                {
                    //We do IFFT
                    InverseFastFourierTransformer inverseFastFourierTransformer = new InverseFastFourierTransformer(wComponents.NumberOfTimeSteps!.Value);
                    // Moves the coefficients' phase to the first computation time so the inverse
                    // FFT starts at that instant.
                    Complex[] shiftedCoefficients = ShiftPhaseAccordingToSimulationStartingTime(wComponents.Coefficients, wComponents.FrequenciesHz, timesComputation.First());
                    inverseFastFourierTransformer.Init(shiftedCoefficients, wComponents.FrequenciesHz, interpolationSmoothingConfiguration);
                    fftAccumulators.Add(inverseFastFourierTransformer);
                    fftAccumulatorHeadings.Add((wComponents.IsHeadingConstant, wComponents.HeadingDeg));
                }
            }
            FFTBufferSize = FourierHelpers.CalculateFFTBufferSize(fftAccumulators.First().NumberOfTimeSteps);
            // Collects the headings of every set, so the indices cover all directions any
            // accumulator will query.
            var waveDirectionsNeeded = this.waveComponents.WaveComponentSets.SelectMany(x => x.HeadingDeg);
            //for 2D interpolation we need the wave response also at neighbouring wave directions
            var relevantWaveDirectionIndices = InterpolationHelpers.GetIndicesInPeriodicInterpolation(unitResponseDatabases.GetUnitWaveResponse().GetWaveDirections(), waveDirectionsNeeded);
            
            var relevantWaveDirectionIndicesSortedList = relevantWaveDirectionIndices.ToList();
            // Sorting makes AddResponse visit the relevant headings in ascending index order.
            relevantWaveDirectionIndicesSortedList.Sort();
            // Tells the database which headings to provide; the rest are not used by
            // interpolation.
            unitResponseDatabases.GetUnitWaveResponse().SetRelevantHeadingIndices(relevantWaveDirectionIndicesSortedList);
            this.relevantWaveDirectionIndicesSorted = relevantWaveDirectionIndicesSortedList.ToArray();
        }

        /// <summary>
        /// Single-spectrum setup: one accumulator with one fixed heading, with frequencies derived
        /// from the computation time grid.
        /// </summary>
        public WaveComponentFFTReconstructor(IUnitResponseDatabases unitResponseDatabases, Complex[] frequencySignal, double waveHeading, InterpolationSpecification interpolationSpecification, int numberOfOutputTimeSteps, int firstTimeIndexOutput, double[] timesComputation, WindowFunctionType windowFunctionType)
               : this(unitResponseDatabases, interpolationSpecification, numberOfOutputTimeSteps, firstTimeIndexOutput, timesComputation)
        {
            //setup for IFFT
            TimeSeriesMetaData timeSeriesMetaData = TimeSeriesMetaData.GetMetaData(timesComputation);
            // Frequencies come from the sample count and step size of timesComputation, so the
            // spectrum must match that grid.
            var frequencies = FastFourierTransformer.GetFrequenciesReal(timeSeriesMetaData.NumberOfSamples, timeSeriesMetaData.StepSize);
            fftAccumulators.Add(new InverseFastFourierTransformer(timeSeriesMetaData.NumberOfSamples));
            (fftAccumulators.First() as InverseFastFourierTransformer)!.Init(frequencySignal, frequencies, interpolationSmoothingConfiguration);
            FFTBufferSize = FourierHelpers.CalculateFFTBufferSize(fftAccumulators.First().NumberOfTimeSteps);
            // Marked as a constant heading, so AddResponse uses the fixed-heading interpolation
            // for it.
            fftAccumulatorHeadings.Add((true, new double[] {waveHeading}));
            
            //setup for wave spectrum 
            unitResponseDatabases.GetUnitWaveResponse().SetRelevantHeadingIndices(InterpolationHelpers.GetIndicesInPeriodicInterpolation(this.unitResponseDatabases.GetUnitWaveResponse().GetWaveDirections(), [waveHeading]));

            relevantWaveDirectionIndicesSorted = InterpolationHelpers.GetIndicesInPeriodicInterpolation(this.unitResponseDatabases.GetUnitWaveResponse().GetWaveDirections(), [waveHeading]).ToArray();
        }

        /// <summary>
        /// Main method for finally accumulating the total response at the nodes
        /// </summary>
        public void AddResponseReactions(int nodeIndex, List<double[]> timeSeries, double loadFactor)
        {
            // Sizes the per-thread buffer to headings × 6 DOFs × response frequencies before the
            // database writes this node's unit reactions into it.
            ArrayExtensions.EnsureArray(ref waveResponseBuffer, numberOfResponseHeadings, numberOfDofsPerEntity, numberOfResponseFrequencies);
            unitResponseDatabases.GetUnitWaveResponse().FillUnitReactionsForAllWaveDirections(nodeIndex, waveResponseBuffer!);
            AddResponse(nodeIndex, timeSeries, loadFactor, waveResponseBuffer!);
        }

        /// <summary>
        /// Main method for finally accumulating the total response at the nodes
        /// </summary>
        public void AddResponseDisplacement(int nodeIndex, List<double[]> timeSeries, double loadFactor)
        {
            ArrayExtensions.EnsureArray(ref waveResponseBuffer, numberOfResponseHeadings, numberOfDofsPerEntity, numberOfResponseFrequencies);
            unitResponseDatabases.GetUnitWaveResponse().FillUnitDisplacementsForAllWaveDirections(nodeIndex, waveResponseBuffer!);
            AddResponse(nodeIndex, timeSeries, loadFactor, waveResponseBuffer!);
        }

        /// <summary>
        /// Main method for finally accumulating the total response at the nodes
        /// </summary>
        public void AddResponseLoadSum(List<double[]> timeSeries, double loadFactor)
        {
            // The load sum comes from the database cache, and AddResponse does not read its node
            // index, so 0 has no effect here.
            Complex[][][] unitLoadSumForAllWaveDirections = unitResponseDatabases.GetUnitWaveResponse().GetCachedUnitLoadSumForAllWaveDirections();
            AddResponse(0, timeSeries, loadFactor, unitLoadSumForAllWaveDirections);
        }

        public void AddResponseWaveElevation(List<double[]> timeSeries)
        {
            // Wave elevation uses a transfer function of 1 at every frequency and direction, so
            // the output is the elevation itself.
            AddUnityResponse(timeSeries);
        }

        /// <summary>
        /// Multiplies each coefficient by e^{i·2πf·t0} on a clone, leaving the caller's array
        /// unchanged; e.g. f = 0.1 Hz and t0 = 5 s give a phase of π, which negates the
        /// coefficient. With t0 = 0 the copy is returned as is.
        /// </summary>
        private Complex[] ShiftPhaseAccordingToSimulationStartingTime(Complex[] coefficients, double[] frequencies, double t0)
        {
            var value = (Complex[])coefficients.Clone();

            if (t0 != 0)
            {
                for (int i = 0; i < coefficients.Length; i++)
                {
                    var phase = (Math.SinCos(2 * Math.PI * frequencies[i] * t0));
                    value[i] *= new Complex(phase.Cos, phase.Sin);
                }
            }
            return value;
        }
        


        private void AddResponse(int nodeIndex, List<double[]> timeSeries, double loadFactor, Complex[][][] cache)
        {
            // Zeroes the accumulation rows so the previous call's contributions do not carry into
            // this response.
            ResetBuffers();
            var frequencies = unitResponseDatabases.GetResponseFrequencies();
            int numberOfFrequencies = frequencies.Length;

            var indicesInInterpolationSpace = relevantWaveDirectionIndicesSorted;
            int numberOfAccumulators = fftAccumulators.Count;  
            double[][] bufferWaveResponseL = bufferWaveResponse!;
            // Only the relevant headings are scaled, since interpolation reads only those indices.
            foreach (int waveDirectionIndex in indicesInInterpolationSpace)
            {
                Complex[][] respForWaveDirection = cache[waveDirectionIndex];
                Complex[][] respForAllDofsForWaveDirection = responseForAllDofs![waveDirectionIndex];
                for (int dofIndex = 0; dofIndex < numberOfDofsPerEntity; dofIndex++)
                {
                    // Scales each DOF's unit response by the load factor into the per-thread array
                    // used for interpolation.
                    respForWaveDirection[dofIndex].ScalarMultiply(loadFactor, respForAllDofsForWaveDirection[dofIndex], numberOfFrequencies);
                }
            }
            // Builds frequency interpolations for each relevant heading, which the 2D functions
            // below combine across headings.
            var allInterpolations = InterpolationHelpers.GetInterpolations(
                frequencies, responseForAllDofs!, indicesInInterpolationSpace, interpolationSmoothingConfiguration);


            for (int iAccumulator = 0; iAccumulator < numberOfAccumulators; iAccumulator++)
            {
                // A constant-heading accumulator gets an interpolation fixed at its first heading.
                // Otherwise the heading array is passed so each component queries its own
                // direction.
                if (fftAccumulatorHeadings[iAccumulator].Item1)
                {
                    var interpolationFunctionWithoutHeadingQueries =
                        InterpolationHelpers.GetInterpolationFunction2D(interpolationPeriodic, allInterpolations, fftAccumulatorHeadings[iAccumulator].Item2.First(), numberOfDofsPerEntity);
                    fftAccumulators[iAccumulator].AddResponse2D(bufferWaveResponseL, interpolationFunctionWithoutHeadingQueries, false);
                }
                else
                {
                    var interpolationFunctionWithHeadingQueries =
                        InterpolationHelpers.GetInterpolationFunction2D(interpolationPeriodic, allInterpolations, numberOfDofsPerEntity);
                    
                    fftAccumulators[iAccumulator].AddResponse2D(bufferWaveResponseL, interpolationFunctionWithHeadingQueries, fftAccumulatorHeadings[iAccumulator].Item2);
                }
            }

            // ComputeIFFT and set unbuffered respons
            RecToolUtilities.ComputeIFFTAndAddToTimeSeries(fftAccumulators[0].NumberOfTimeSteps, bufferWaveResponseL, timeSeries, numberOfOutputTimeSteps, firstTimeIndexOutput, timesComputation, numberOfDofsPerEntity);
        }

        private void AddUnityResponse(List<double[]> timeSeries)
        {
            ResetBuffers();
            // Ignores the direction and sets every frequency to 1 + 0i, so the accumulators pass
            // the wave components through unchanged.
            var allInterpolations = new Action<double, Complex[]>((dir, target) =>
            {
                for(var i = 0; i < target.Length; i++)
                {
                    target[i] = new Complex(1.0, 0.0);
                }
            });
            
            for (int i = 0; i < fftAccumulators.Count(); i++)
            {
                // Every accumulator adds into row 0 only, and the transform below handles a single
                // DOF.
                fftAccumulators[i].AddResponse2D([bufferWaveResponse![0]], allInterpolations, true);
            }
            
            // ComputeIFFT and set unbuffered response           
            RecToolUtilities.ComputeIFFTAndAddToTimeSeries(fftAccumulators.First().NumberOfTimeSteps, bufferWaveResponse!, timeSeries, numberOfOutputTimeSteps, firstTimeIndexOutput, timesComputation, 1);
        }


        /// <summary>
        /// Recreates or zeroes the accumulation rows on each call. responseForAllDofs is only
        /// sized, because AddResponse overwrites its relevant entries before reading them.
        /// </summary>
        private void ResetBuffers()
        {
            ArrayExtensions.EnsureZeroFilledArray(ref bufferWaveResponse, numberOfDofsPerEntity, FFTBufferSize);
            ArrayExtensions.EnsureArray(ref responseForAllDofs, numberOfResponseHeadings, numberOfDofsPerEntity, numberOfResponseFrequencies);
        }

        /// <summary>
        /// Nothing to release; the thread-static buffers belong to the threads, not to this
        /// instance.
        /// </summary>
        public void Dispose()
        {
        }
        
        /// <summary>
        /// Returns the first heading when every other heading lies within 1e-9 of it, e.g. [30,
        /// 30.0000000001] gives 30 while [30, 31] throws. A null or empty array throws
        /// ArgumentException.
        /// </summary>
        private double GetSingleHeadingThrowOtherwise(double[] componentHeadings)
        {
            if (componentHeadings == null || componentHeadings.Length == 0)
                throw new ArgumentException(
                    "Component headings must contain at least one value.",
                    nameof(componentHeadings));

            double referenceHeading = componentHeadings[0];

            for (int i = 1; i < componentHeadings.Length; i++)
            {
                if (Math.Abs(componentHeadings[i] - referenceHeading)
                    > 1e-09)
                {
                    throw new InvalidOperationException(
                        $"FFT component headings are not identical within tolerance " +
                        $"{1e-09}: " +
                        $"'{componentHeadings[i]}' differs from '{referenceHeading}'.");
                }
            }

            return referenceHeading;
        }
    }
}
