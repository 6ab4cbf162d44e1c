/*
 * Builds six-component nodal responses by superposing unit responses weighted by time-domain
 * forces. NodalForceSummer holds the output time window and, per force provider, an optional GPU
 * summer and a cached mean force. Callers pass cachedData, a node's unit responses stored as a 6x6
 * block per loaded entity, plus a permutation giving each provider entity's block. The time-series
 * path repacks the scaled blocks into a per-thread cache and takes six dot products with the force
 * vector at every output step; the mean path adds one constant response over a time window. The
 * single-step path loops over nodes and accumulates directly from GetSignal.
 */
using MELVENIX.Sesam.RecTool.Commons;
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.Fourier.CL;
using MELVENIX.Sesam.RecTool.Interpolation;
using MELVENIX.Sesam.RecTool.Parsers;
using MELVENIX.Sesam.RecTool.UnitResponseDatabase;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace MELVENIX.Sesam.RecTool.RecTool1
{
    /// <summary>
    /// Pairs a named force signal with its static correction, each with its own node permutation in
    /// the form NodalForceSummer methods take.
    /// </summary>
    public sealed class NodalForce
    {
        public string name { get; set; }
        public ITimeDomainForce signal { get; set; }
        public int[] signalNodePermutation { get; set; }
        public ITimeDomainForce staticCorrection { get; set; }
        public int[] staticCorrectionNodePermutation { get; set;}

        public NodalForce(string name, ITimeDomainForce signal, int[] signalNodePermutation, ITimeDomainForce staticCorrection, int[] staticCorrectionNodePermutation)
        {
            this.name = name;
            this.signal = signal;
            this.signalNodePermutation = signalNodePermutation;
            this.staticCorrection = staticCorrection;
            this.staticCorrectionNodePermutation = staticCorrectionNodePermutation;
        }
    }

    public class NodalForceSummer
    {
        /// <summary>
        /// Six DOFs per node or entity; FillResponseCache hardcodes the same 6 and 36 instead of
        /// using this constant.
        /// </summary>
        private const int numberOfDofsPerEntity = 6;
        /// <summary>
        /// Output window length; output index t reads force time step t + firstTimeIndexOutput.
        /// </summary>
        private int numberOfOutputTimeSteps;
        private readonly int firstTimeIndexOutput;
        /// <summary>
        /// Step count handed to MeanForceComputer for providers that do not compute their own mean.
        /// </summary>
        private readonly int numberOfComputationTimeSteps;
        /// <summary>
        /// Doubles per node in the flat arrays given to the per-node single-step overload.
        /// </summary>
        private readonly int nodalUnitResultOffsetSize;
        /// <summary>
        /// Providers registered here are summed on the GPU; all others take the CPU path.
        /// </summary>
        private ConcurrentDictionary<ITimeDomainForce, GPUNodalForceSummer> GPUSummers = new ConcurrentDictionary<ITimeDomainForce, GPUNodalForceSummer> { };
        private ConcurrentDictionary<ITimeDomainForce, MeanForce> meanForces = new ConcurrentDictionary<ITimeDomainForce, MeanForce> { };

        public NodalForceSummer(int numberOfOutputTimeSteps, int firstTimeIndexOutput, int nodalUnitResultOffsetSize, int numberOfComputationTimeSteps)
        {
            this.numberOfOutputTimeSteps = numberOfOutputTimeSteps;
            this.firstTimeIndexOutput = firstTimeIndexOutput;
            this.numberOfComputationTimeSteps = numberOfComputationTimeSteps;
            this.nodalUnitResultOffsetSize = nodalUnitResultOffsetSize;
        }

        /// <summary>
        /// Returns true only when a GPU exists and this provider was not yet registered; a second
        /// call for the same provider returns false while the first GPU summer stays in use.
        /// </summary>
        public bool PreferGPUForThisForceProvider(ITimeDomainForce forceProvider, PrecomputeIndexation indexation)
        {
            if (GPU.HasGPU())
            {
                var gSum = new GPUNodalForceSummer();
                gSum.Initialize(forceProvider, numberOfDofsPerEntity, indexation.GetNodeIndices(forceProvider.GetLoadedEntities()), numberOfOutputTimeSteps, firstTimeIndexOutput);
                return GPUSummers.TryAdd(forceProvider, gSum);
            }
            return false;
        }

        /// <summary>
        /// One cache per thread keeps concurrent node reconstructions from overwriting each other's
        /// repacked responses; each FillResponseCache call on a thread overwrites it, so filling
        /// and dotting stay inside one call.
        /// </summary>
        [ThreadStatic]
        private static double[] responseCache;

		/// <summary>
		/// Adds into physicalResponseAtNode[t] for each output step t, so the list needs at least
		/// numberOfOutputTimeSteps entries of six or more doubles. A null provider or zero load
		/// factor adds nothing.
		/// </summary>
		public void AddResponseFromForcesToTimeSeries(ReadOnlySpan<double> cachedData, List<double[]> physicalResponseAtNode, double loadFactor, ITimeDomainForce forceProvider, int[] permutation)
		{
			if (forceProvider == null || loadFactor == 0)
				return;

			// A registered GPU summer handles the whole window, and the CPU loop below is skipped.
			if (GPUSummers.TryGetValue(forceProvider, out GPUNodalForceSummer gpuSummer))
			{
				gpuSummer.AddResponseFromForces(cachedData, physicalResponseAtNode, loadFactor);
				return;
			}

			int responseCacheSize = FillResponseCache(cachedData, loadFactor, permutation);
			int firstTimeIndex = firstTimeIndexOutput;
			int numTimes = numberOfOutputTimeSteps;

			for (int t = 0; t < numTimes; t++)
			{
				// Values are ordered entity by entity, six DOFs each, matching the segment order
				// built by FillResponseCache.
				var forces = new ReadOnlySpan<double>(forceProvider.GetAllDataAtTimestep(t + firstTimeIndex));
				if (forces.IsEmpty)
					continue;

				Dot6WithResponseCache(
					forces,
					responseCacheSize,
					out double r0Res, out double r1Res, out double r2Res,
					out double r3Res, out double r4Res, out double r5Res);

				var tipNodeResult = physicalResponseAtNode[t];
				tipNodeResult[0] += r0Res;
				tipNodeResult[1] += r1Res;
				tipNodeResult[2] += r2Res;
				tipNodeResult[3] += r3Res;
				tipNodeResult[4] += r4Res;
				tipNodeResult[5] += r5Res;
			}
		}

		/// <summary>
		/// Segment j of the cache holds, for permutation entry p and force DOF f,
		/// cachedData[permutation[p]*36 + 6*f + j] * loadFactor. Example: 2 entries give segments
		/// of 12 and a 72-value cache; p=1, f=2 in segment 3 lands at 3*12 + 1*6 + 2 = 44.
		/// </summary>
		private static int FillResponseCache(ReadOnlySpan<double> cachedData, double loadFactor, int[] permutation)
		{
			int perPermutationSize = permutation.Length * 6;
			ArrayExtensions.EnsureArrayAtLeast(ref responseCache, perPermutationSize * 6);

			int write = 0;
			for (int j = 0; j < 6; j++)
			{
				for (int perm = 0; perm < permutation.Length; perm++)
				{
					int permutationOffset = permutation[perm] * 36;
					for (int full = 0; full < 6; full++)
					{
						int rowOffset = permutationOffset + 6 * full;
						responseCache[write++] = cachedData[rowOffset + j] * loadFactor;
					}
				}
			}
			// Returns the length of one segment, not the total cache size.
			return perPermutationSize;
		}

		/// <summary>
		/// Result N is the dot product of the forces with segment N: response component N summed
		/// over all entities and force DOFs.
		/// </summary>
		private static void Dot6WithResponseCache(
			ReadOnlySpan<double> forces,
			int responseCacheSize,
			out double r0Res, out double r1Res, out double r2Res,
			out double r3Res, out double r4Res, out double r5Res)
		{
			var rc0 = new Span<double>(responseCache, 0 * responseCacheSize, responseCacheSize);
			var rc1 = new Span<double>(responseCache, 1 * responseCacheSize, responseCacheSize);
			var rc2 = new Span<double>(responseCache, 2 * responseCacheSize, responseCacheSize);
			var rc3 = new Span<double>(responseCache, 3 * responseCacheSize, responseCacheSize);
			var rc4 = new Span<double>(responseCache, 4 * responseCacheSize, responseCacheSize);
			var rc5 = new Span<double>(responseCache, 5 * responseCacheSize, responseCacheSize);

			MultiDot6.Dot6(
				forces, rc0, rc1, rc2, rc3, rc4, rc5,
				out r0Res, out r1Res, out r2Res,
				out r3Res, out r4Res, out r5Res);
		}

		public MeanForce GetMeanForces(ITimeDomainForce forceProvider)
        {
            // GetOrAdd caches one MeanForce per provider; under contention the factory may run
            // more than once, but a single stored value is returned.
            return meanForces.GetOrAdd(forceProvider, ComputeMeanForces);
        }

        /// <summary>
        /// Has the same shape requirements as the time-series method, but adds one constant
        /// response to each output step inside the mean force's time window.
        /// </summary>
        public void AddResponseFromMeanForcesToTimeSeries(ReadOnlySpan<double> cachedData, List<double[]> physicalResponseAtNode, double loadFactor, ITimeDomainForce forceProvider, int[] permutation)
        {
            if (forceProvider == null || loadFactor == 0)
                return;

            MeanForce meanForce = GetMeanForces(forceProvider);

            var meanForces = new ReadOnlySpan<double>(meanForce.MeanForces);
            if (meanForces.IsEmpty)
                return;

            int responseCacheSize = FillResponseCache(cachedData, loadFactor, permutation);

            Dot6WithResponseCache(
                meanForces,
                responseCacheSize,
                out double r0Res, out double r1Res, out double r2Res,
                out double r3Res, out double r4Res, out double r5Res
            );

            var allResponses = physicalResponseAtNode;
            // Shifts the mean window into output indices and clips it. Example: mean starts at
            // step 100 and spans 50, output starts at 120 with 200 steps; first = max(0, -20) = 0
            // and last = min(200, 150 - 120) = 30, so steps 0 to 29 are updated.
            int firstNonzerotimeIndex = Math.Max(0, meanForce.FirstTimeStepIndex - firstTimeIndexOutput);
            int lastNonzeroTimeIndex = Math.Min(Math.Min(allResponses.Count, numberOfOutputTimeSteps), meanForce.FirstTimeStepIndex + meanForce.NumberOfTimeStepIndices - firstTimeIndexOutput);

            for (int t = firstNonzerotimeIndex; t < lastNonzeroTimeIndex; t++)
            {
                var tipNodeResult = allResponses[t];
                tipNodeResult[0] += r0Res;
                tipNodeResult[1] += r1Res;
                tipNodeResult[2] += r2Res;
                tipNodeResult[3] += r3Res;
                tipNodeResult[4] += r4Res;
                tipNodeResult[5] += r5Res;
            }
        }

        private MeanForce ComputeMeanForces(ITimeDomainForce forceProvider)
        {
            // Other providers are averaged from their own time-step data over the computation step
            // count, not just the output window.
            if (forceProvider is IMeanForce f) return f.ComputeMeanForces();

            return MeanForceComputer.ComputeMeanForces(forceProvider.GetAllDataAtTimestep, 0, numberOfComputationTimeSteps);
        }

        /// <summary>
        /// Here responseData is indexed by node, not time: each entry is one node's response at
        /// timeStep, and cachedData holds nodalUnitResultOffsetSize doubles per node in that order.
        /// </summary>
        public void AddResponseFromForcesAtTimeStep(int timeStep, double[] cachedData, List<double[]> responseData, double loadFactor, ITimeDomainForce forceProvider, int[] permutation)
        {
            var allResponses = responseData;
            for (int nodeIndex = 0; nodeIndex < allResponses.Count; nodeIndex++)
            {
                AddResponseFromForcesAtTimeStep(GetSpanForNodeIndex(nodeIndex, cachedData), allResponses[nodeIndex], timeStep, loadFactor, forceProvider, permutation);
            }
        }

        private ReadOnlySpan<double> GetSpanForNodeIndex(int nodeIndex, double[] dataArray)
        {
            // Example: with 72 doubles per node, node 3 covers elements 216 to 287.
            return new ReadOnlySpan<double>(dataArray, nodalUnitResultOffsetSize * nodeIndex, nodalUnitResultOffsetSize);
        }

        /// <summary>
        /// Unlike the time-series methods, a zero loadFactor is not short-circuited here; it simply
        /// adds zeros.
        /// </summary>
        private void AddResponseFromForcesAtTimeStep(ReadOnlySpan<double> cachedDataAtNode, double[] physicalResponseAtNode, int timeStep, double loadFactor, ITimeDomainForce forceProvider, int[] permutation)
        {
            if (forceProvider == null)
                return;

            // Retrieve all the forces for the given time step.
            int signalTimeStep = timeStep + firstTimeIndexOutput;
            for (int i = 0; i < permutation.Length; i++)
            {
                // Provider entity i reads unit-response block permutation[i], which maps the
                // provider's entity order onto the block order.
                int permutationFrom = permutation[i];
                for (int j = 0; j < numberOfDofsPerEntity; j++)
                {
                    var forceToNode = forceProvider.GetSignal(signalTimeStep, i, j) * loadFactor;
                    // Uses the same block layout as FillResponseCache: block*36 + 6*forceDof +
                    // responseComponent.
                    var unitOffset = numberOfDofsPerEntity * (permutationFrom * numberOfDofsPerEntity + j);
                    for (int k = 0; k < numberOfDofsPerEntity; k++)
                    {
                        physicalResponseAtNode[k] += forceToNode * cachedDataAtNode[unitOffset + k];
                    }
                }
            }
        }
    }
}
