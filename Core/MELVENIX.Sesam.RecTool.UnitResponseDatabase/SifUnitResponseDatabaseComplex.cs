/*
 * Builds a per-heading cache of complex displacement and reaction responses from a data source and
 * then serves node-level slices of it. SetRelevantHeadingIndices is the single fill step: it
 * allocates dof-by-frequency arrays for the relevant headings, then walks the result cases in
 * sorted order, maps each to a heading and a frequency column, and writes six complex dofs per
 * node into that column. The Fill methods, the cached getters and PrintResponseCurve all read
 * these arrays, so the cache must be filled first, either by passing cacheData to the constructor
 * or by calling SetRelevantHeadingIndices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using MELVENIX.Sesam.RecTool.Commons;

namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase
{
    /// <summary>
    /// Caches complex frequency-domain responses per wave heading. Each row is one node dof and
    /// each column is one frequency.
    /// </summary>
    public class SifUnitResponseDatabaseComplex : SifUnitResponseDatabaseComplexBase, IUnitResponseDatabaseComplex
    {
        /// <summary>
        /// Indexed as [heading][node * 6 + dof][frequency]; a heading entry stays null unless that
        /// heading was relevant when the cache was filled.
        /// </summary>
        private Complex[][][] cachedDisplacementOnHeadingIndex;
        /// <summary>
        /// Same layout, but the middle index counts positions in the list of nodes with reaction
        /// forces, not node numbers.
        /// </summary>
        private Complex[][][] cachedReactionsOnHeadingIndex;
        private bool cached;
        /// <summary>
        /// Fixed at six regardless of the data source's dofs per node; every row offset below is
        /// nodeIndex * 6 + dof.
        /// </summary>
        private const int numberOfDofs = 6;

        public SifUnitResponseDatabaseComplex(IDataSource dataSource, bool cacheData) : base(dataSource)
        {
            if (cacheData)
            {
                // Caching all headings at construction makes any later call to
                // SetRelevantHeadingIndices return without effect.
                SetRelevantHeadingIndices(Enumerable.Range(0, NumberOfWaveDirections));
            }
        }

        /// <summary>
        /// nodeIndex is a position in the reaction-node list, and buffer is indexed by heading.
        /// Each buffer[h] receives six row references, one per dof, each holding all frequencies;
        /// for example, nodeIndex 2 copies rows 12 to 17.
        /// </summary>
        public void FillUnitReactionsForAllWaveDirections(int nodeIndex, Complex[][][] buffer)
        {
            for (int h = 0; h < cachedReactionsOnHeadingIndex.Length; h++)
            {
                var cachedReactions = cachedReactionsOnHeadingIndex[h];
                if (cachedReactions != null)
                {
                    // A null heading entry means that heading was not relevant and was not cached;
                    // its buffer row is left untouched.
                    Array.Copy(cachedReactions, nodeIndex * numberOfDofs, buffer[h], 0, numberOfDofs);
                }
            }
        }

        /// <summary>
        /// nodeIndex counts from zero, matching the internal node number minus one used when the
        /// cache was filled.
        /// </summary>
        public void FillUnitDisplacementsForAllWaveDirections(int nodeIndex, Complex[][][] buffer)
        {
            for (int h = 0; h < cachedDisplacementOnHeadingIndex.Length; h++)
            {
                var cachedDisplacements = cachedDisplacementOnHeadingIndex[h];
                if (cachedDisplacements != null)
                {
                    Array.Copy(cachedDisplacements, nodeIndex * numberOfDofs, buffer[h], 0, numberOfDofs);
                }
            }
        }

        public Complex[][] GetCachedUnitResponse()
        {
            // Uses only the first heading slot, which is null if heading 0 was not marked
            // relevant.
            return cachedDisplacementOnHeadingIndex.First();
        }

        public Complex[][] GetCachedUnitReactions()
        {
            return cachedReactionsOnHeadingIndex.First();
        }

        /// <summary>
        /// Reads heading slot 0 only. Array.Copy copies row references, so the six rows in buffer
        /// share storage with the cache, and writing into them changes the cached values.
        /// </summary>
        public void FillUnitDisplacementsForNodeIndex(int nodeIndex, Complex[][] buffer)
        {
            var displacementsForAllFreq = cachedDisplacementOnHeadingIndex.First();
            int idx = nodeIndex * numberOfDofs;
            Array.Copy(displacementsForAllFreq, idx, buffer, 0, numberOfDofs);
        }

        /// <summary>
        /// Same as the displacement version, with nodeIndex as a position in the reaction-node
        /// list.
        /// </summary>
        public void FillUnitReactionsForNodeIndex(int nodeIndex, Complex[][] buffer)
        {
            var reactionsForAllFreq = cachedReactionsOnHeadingIndex.First();
            int idx = nodeIndex * numberOfDofs;
            Array.Copy(reactionsForAllFreq, idx, buffer, 0, numberOfDofs);
        }

        /// <summary>
        /// Writes one semicolon-separated line per frequency for heading 0. dof is a row index into
        /// the cache, so a value above 5 selects a dof of a later node; for example, 7 is dof 1 of
        /// the second node.
        /// </summary>
        public void PrintResponseCurve(string resultFileName, int dof)
        {
            var frequencies = GetFrequenciesHz();
            var reponse = GetCachedUnitResponse();
            using (StreamWriter writer = new StreamWriter(resultFileName))
            {
                writer.WriteLine("Frequency;ResponseReal;ResponseImaginary;Magnitude");
                for (int iFrequency = 0; iFrequency < frequencies.Count(); iFrequency++)
                {
                    double freq = frequencies.ElementAt(iFrequency);
                    // The last column is the magnitude, sqrt(re² + im²). For example, 3 + 4i gives
                    // 5.
                    writer.WriteLine($"{freq};{reponse[dof][iFrequency].Real};{reponse[dof][iFrequency].Imaginary};{Math.Sqrt(reponse[dof][iFrequency].Real * reponse[dof][iFrequency].Real + reponse[dof][iFrequency].Imaginary * reponse[dof][iFrequency].Imaginary)}");
                }
            }
        }

        /// <summary>
        ///  Copies all displacements into cachedDisplacement
        /// </summary>
        public override void SetRelevantHeadingIndices(IEnumerable<int> indices)
        {
            // The cache is filled only once; later calls, even with different headings, are
            // ignored.
            if (cached)
            {
                return;
            }
            
            base.SetRelevantHeadingIndices(indices);
            var nodes = NumberOfNodes;
            var nodesWithReac = GetNumberOfNodesWithReactionForces();
            var nodesInternalReac = GetNodesInternalWithReactionForces();

            // Both arrays are sized for all wave directions so that a heading index addresses them
            // directly.
            cachedDisplacementOnHeadingIndex = new Complex[NumberOfWaveDirections][][];
            cachedReactionsOnHeadingIndex = new Complex[NumberOfWaveDirections][][];

            // Several result cases can share one heading, so the same heading may be allocated
            // more than once here; each new allocation replaces the previous one before any value
            // has been written.
            foreach (var kvp in ExternalIdToResultCases)
            {
                var hd = ExternalIdToHeadingIndex[kvp.Key];
                if (!IsRelevantHeading[hd])
                {
                    continue;
                }
                // Storage is allocated only for relevant headings, which keeps memory down when
                // only a few headings are needed.
                cachedDisplacementOnHeadingIndex[hd] = ArrayExtensions.CreateArray<Complex>(numberOfDofs * nodes, NumberOfFrequencies);
                cachedReactionsOnHeadingIndex[hd] = ArrayExtensions.CreateArray<Complex>(numberOfDofs * nodesWithReac, NumberOfFrequencies);
            }

            // Each result case maps to an (external id, frequency index) pair; the external id
            // selects the heading and the second value selects the frequency column.
            foreach (var rc in ResultCasesSorted)
            {
                // A result case missing from the map stops the fill with an exception, and cached
                // stays false.
                if (!ResultCaseIdToExternalIdAndUnit.TryGetValue(rc, out (int, int) wdfAndUnitIndices))
                {
                    throw new Exception("Result case " + rc + " not found in the cache.");
                }
                var hd = ExternalIdToHeadingIndex[wdfAndUnitIndices.Item1];
                if (!IsRelevantHeading[hd])
                {
                    continue;
                }
                // Internal node numbers start at 1 while cache rows start at 0, hence iN + 1.
                for (int iN = 0; iN < nodes; iN++)
                {
                    // responses holds two values per dof, real then imaginary, so dof 2 is built
                    // from indices 4 and 5.
                    var responses = ReadDisplacementComplex(rc, iN + 1);
                    var dofs = cachedDisplacementOnHeadingIndex[hd];
                    for (int iDof = 0; iDof < numberOfDofs; iDof++)
                    {
                        // The second index of the result case selects the frequency column, and
                        // the complex parts are read as interleaved real and imaginary pairs.
                        dofs[iN * numberOfDofs + iDof][wdfAndUnitIndices.Item2] = new Complex(responses[iDof * 2], responses[iDof * 2 + 1]);
                    }
                }
                // Reaction rows follow the order of the reaction-node list, which is the order
                // FillUnitReactionsForNodeIndex and FillUnitReactionsForAllWaveDirections expect
                // for nodeIndex.
                for (int iN = 0; iN < nodesWithReac; iN++)
                {
                    // The node is looked up by position on every iteration, which walks the
                    // reaction list each time.
                    var response = ReadReaction(rc, nodesInternalReac.ElementAt(iN), true);
                    var dofs = cachedReactionsOnHeadingIndex[hd];
                    for (int iDof = 0; iDof < numberOfDofs; iDof++)
                    {
                        dofs[iN * numberOfDofs + iDof][wdfAndUnitIndices.Item2] = new Complex(response[iDof * 2], response[iDof * 2 + 1]);
                    }
                }
            }
            // Set only after every relevant result case has been written, so a fill that throws
            // part way leaves the flag false.
            cached = true;
        }

        #region Methods to expose from SifUnitResponseDatabaseComplexBase
        /// <summary>
        /// The overrides in these regions only forward to the base class, so their results do not
        /// depend on the complex cache built above.
        /// </summary>
        public override ReadOnlySpan<double> ReadDisplacementComplex(int resultCase, int nodeNumberInternal)
        {
            return base.ReadDisplacementComplex(resultCase, nodeNumberInternal);
        }

        public override IEnumerable<double> GetFrequenciesHz()
        {
            return base.GetFrequenciesHz();
        }

        public override IEnumerable<double> GetWaveDirections()
        {
            return base.GetWaveDirections();
        }

        public override int NumberOfFrequencies => base.NumberOfFrequencies;
        public override int NumberOfWaveDirections => base.NumberOfWaveDirections;

        public override Complex[][] GetCachedUnitLoadSum()
        {
            return base.GetCachedUnitLoadSum();
        }

        public override Complex[][][] GetCachedUnitLoadSumForAllWaveDirections()
        {
            return base.GetCachedUnitLoadSumForAllWaveDirections();
        }

        #endregion

        #region Methods to expose from SifUnitResponseDatabaseBase
                    
        /// <summary>
        /// Static results come from the base implementation and can be read whether or not the
        /// complex cache has been filled.
        /// </summary>
        public override bool TryFillStaticResponseOnNodeIndex(int nodeIndex, double[] staticResponse)
        {
            return base.TryFillStaticResponseOnNodeIndex(nodeIndex, staticResponse);
        }

        public override bool TryFillStaticReactionsOnNodeIndex(int nodeIndex, double[] staticReaction)
        {
            return base.TryFillStaticReactionsOnNodeIndex(nodeIndex, staticReaction);
        }

        public override bool TryFillStaticResponseLoadSum(double[] staticReaction)
        {
            return base.TryFillStaticResponseLoadSum(staticReaction);
        }
        #endregion
    }
}
