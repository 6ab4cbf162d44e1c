/*
 * Loads a model's unit responses from a data source and splits the result cases into two kinds. At
 * most one non-complex case is allowed; its nodal displacements, reactions and optional load sum
 * are copied into flat arrays. The complex cases are grouped by external id, and each external id
 * is one wave heading with its own frequency list. The constructor sorts the complex cases by
 * frequency, fills the id maps, gives each heading an index, checks that all headings share one
 * frequency set, and gives each result case its frequency position. The complex load-sum cache
 * stays empty until SetRelevantHeadingIndices fills it.
 */
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Runtime.CompilerServices;
using MELVENIX.Sesam.RecTool.UnitResponseDatabase;
using MELVENIX.Sesam.RecTool.Commons;
using System.Numerics;

namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase
{
    public class SifUnitResponseDatabaseComplexBase:SifUnitResponseDatabaseBase
    {
        
        /// <summary>
        /// Frequencies in Hz for each external id. They are in ascending order because result cases
        /// are sorted by frequency before they are added.
        /// </summary>
        private readonly SortedDictionary<int, List<double>> externalIdToFrequencies = [];
        /// <summary>
        /// Heading in degrees for each external id. If cases with one id give different directions,
        /// the last one read wins.
        /// </summary>
        private readonly SortedDictionary<int, double> externalIdToHeading = [];
        
        public SifUnitResponseDatabaseComplexBase(IDataSource dataSource):base(dataSource)
        {
            var allResultCases=dataSource.GetAllResultCaseMetadata();
            var resultCases = new List<ResultCaseMetadata>();
            foreach (var resultCase in allResultCases)
            {
                // Complex cases are collected for frequency-domain handling, and any other case is
                // taken as the static case.
                if (resultCase.Complex)
                {
                    resultCases.Add(resultCase);
                    continue;
                }

                // A second non-complex case throws, because the displacement array was already set
                // by the first.
                if (cachedStaticDisplacements != null)
                {
                    throw new Exception("More than one static result case found.");
                }
                var resultCaseIdInternal = resultCase.ResultCaseIdInternal;
                var nNodes = NumberOfNodes;
                // Six values per node, with 1-based node n at offset (n-1)*6. For example, node 3
                // fills entries 12..17.
                cachedStaticDisplacements = new double[nNodes * 6];
                for (int iNode = 1; iNode <= nNodes; iNode++)
                {
                    Array.ConstrainedCopy(ReadDisplacementReal(resultCaseIdInternal, iNode), 0, cachedStaticDisplacements, (iNode - 1) * 6, 6);
                }
                // Reactions are packed six per node, in the order returned by
                // GetNodesInternalWithReactionForces, not by node number.
                cachedStaticReactions = new double[GetNumberOfNodesWithReactionForces() * 6];
                var nodesWithReactionForces = GetNodesInternalWithReactionForces();
                for (int i = 0; i<GetNumberOfNodesWithReactionForces(); i++)
                {
                    Array.ConstrainedCopy(ReadReaction(resultCaseIdInternal,nodesWithReactionForces.ElementAt(i),false), 0, cachedStaticReactions, i * 6, 6);
                }

                // The static load sum is optional, and hasStaticLoadSum records whether it was
                // found.
                if (TryReadLoadSum(resultCaseIdInternal,false, out var buffer)){
                    hasStaticLoadSum = true;
                    cachedStaticLoadSum = buffer;
                }
            }

            // Sorting by ascending frequency fixes the order of each heading's frequency list and
            // result-case list, and so sets the load-case index given further down.
            resultCases.Sort((a,b)=>a.Frequency.CompareTo(b.Frequency));
            // A database with no complex cases is rejected, with the file name in quotes when the
            // source has one.
            if (resultCases.Count == 0)
            {
                var filepart = dataSource.FileName != null ? $"'{dataSource.FileName}'" : string.Empty;
                throw new InvalidOperationException($"No frequency-domain results found in unit-response database {filepart}.");
            }
            foreach (var resultCase in resultCases)
            {
                var externalId = resultCase.ResultCaseIdExternal;
                if (!externalIdToFrequencies.ContainsKey(externalId))
                {
                    externalIdToFrequencies.Add(externalId, new());
                }

                if (!ExternalIdToResultCases.ContainsKey(externalId))
                {
                    ExternalIdToResultCases.Add(externalId, new());
                }
                externalIdToHeading[externalId] = resultCase.WaveDirectionRad.RadToDeg();
                // The stored value is Frequency divided by 2π, so an input of 2π gives 1 Hz.
                externalIdToFrequencies[externalId].Add(resultCase.Frequency/(2*Math.PI));
                // A negative frequency aborts construction.
                if (resultCase.Frequency < 0)
                {
                    throw new Exception("Invalid or no frequency found in result case " + resultCase.ResultCaseIdInternal);
                }
                ExternalIdToResultCases[externalId].Add(resultCase.ResultCaseIdInternal);
            }
            // Counts only the complex cases; the static case is not included.
            numberOfResultCases=resultCases.Count;
            // InitializeResponse needs externalIdToHeading filled, and the check needs every
            // frequency list filled, so both must follow the loop above.
            InitializeResponse();
            VerifyThatAllResultCasesHaveTheSameFrequencySets();
            foreach (var entry in ExternalIdToResultCases)
            {
                // loadCaseIndex is a case's position in its heading's frequency-sorted list, so it
                // is also its frequency index. For example, a heading whose cases sort to 7, 3, 9
                // gives them indices 0, 1 and 2.
                int loadCaseIndex = 0;
                foreach (var resultCaseId in entry.Value)
                {
                    // A result case id listed under more than one heading throws, because one case
                    // can map to only one heading.
                    if (ResultCaseIdToExternalIdAndUnit.ContainsKey(resultCaseId))
                    {
                        throw new Exception("Result case " + resultCaseId + " is already added to the cache.");
                    }
                    ResultCaseIdToExternalIdAndUnit[resultCaseId] = (entry.Key, loadCaseIndex);
                    loadCaseIndex++;
                }
            }
            // Builds one ascending, duplicate-free list of all complex result case ids, which
            // SetRelevantHeadingIndices walks to read load sums.
            foreach (var resultCaseList in ExternalIdToResultCases.Values)
            {
                ResultCasesSorted.AddRange(resultCaseList);
            }
            ResultCasesSorted = ResultCasesSorted.Distinct().ToList();
            ResultCasesSorted.Sort();
        }
        protected List<int> ResultCasesSorted { get; set; }=[];

        /// <summary>
        /// The zero-based position of each external id in ascending key order.
        /// </summary>
        protected SortedDictionary<int,int> ExternalIdToHeadingIndex { get; set; }=[];

        protected SortedDictionary<int, List<int>> ExternalIdToResultCases { get;set; }=[];
        /// <summary>
        /// Maps an internal result case id to its heading's external id and its frequency index.
        /// </summary>
        protected Dictionary<int,(int externalResultCase,int loadCaseIndex)> ResultCaseIdToExternalIdAndUnit { get;set; }=[];

        /// <summary>
        /// Complex load sums for each heading, indexed [dof 0..5][frequency index]. The entry is
        /// null for headings not marked relevant.
        /// </summary>
        protected SortedDictionary<int,Complex[][]> ExternalIdToCachedLoadSum { get; set; }=[];
        /// <summary>
        /// Stays null until SetRelevantHeadingIndices is called; it is indexed by heading index.
        /// </summary>
        protected bool[]? IsRelevantHeading { get;  set; }
        /// <summary>
        /// Uses the first heading's list, which is valid because the constructor checked that all
        /// headings have the same frequencies.
        /// </summary>
        public virtual int NumberOfFrequencies => externalIdToFrequencies.Values.First().Count;
        public virtual int NumberOfWaveDirections => externalIdToHeading.Count;

        /// <summary>
        /// Starts as the smallest external id, set in InitializeResponse.
        /// </summary>
        public int MotionResponseExternalId { get; set; }
        
        /// <summary>
        /// Arrays come in ascending external id order, matching heading index, and include null
        /// entries for headings not marked relevant.
        /// </summary>
        public virtual Complex[][][] GetCachedUnitLoadSumForAllWaveDirections()
        {
            return ExternalIdToCachedLoadSum.Values.ToArray();
        }

        /// <summary>
        /// Returns the smallest external id's array. It is null if that heading is not relevant,
        /// and First throws if SetRelevantHeadingIndices has not yet filled the cache.
        /// </summary>
        public virtual Complex[][] GetCachedUnitLoadSum()
        {
            return ExternalIdToCachedLoadSum.First().Value;
        }

        public virtual bool TryFillStaticResponseLoadSum(double[] staticLoadSum)
        {
            // The buffer is cleared first, so a false return leaves it all zeros. On success the
            // whole cached load sum is copied, so the buffer must be at least that long.
            Array.Clear(staticLoadSum, 0, staticLoadSum.Length);
            if (HasStaticResponse() && hasStaticLoadSum)
            {
                Array.Copy(cachedStaticLoadSum!, staticLoadSum, cachedStaticLoadSum!.Length);
                return true;
            }
            return false;
        }

        public virtual bool TryFillStaticResponseOnNodeIndex(int nodeIndex, double[] staticResponse)
        {
            Array.Clear(staticResponse, 0, staticResponse.Length);
            // nodeIndex is zero-based here, while filling used 1-based node numbers, so index 2
            // reads entries 12..17 (node 3).
            if (HasStaticResponse() && nodeIndex < NumberOfNodes)
            {
                Array.ConstrainedCopy(cachedStaticDisplacements!, 6 * nodeIndex, staticResponse, 0, 6);
                return true;
            }
            return false;
        }
        
        public virtual bool TryFillStaticReactionsOnNodeIndex(int nodeIndex, double[] staticReaction)
        {
            Array.Clear(staticReaction, 0, staticReaction.Length);
            // nodeIndex is a position in the reaction-node order, not a node number.
            if (HasStaticResponse() && nodeIndex<GetNumberOfNodesWithReactionForces())
            {
                Array.ConstrainedCopy(cachedStaticReactions!, 6*nodeIndex, staticReaction,0, 6);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set only in the constructor; all three arrays stay null when there is no non-complex
        /// case.
        /// </summary>
        private readonly double[]? cachedStaticDisplacements;
        private readonly double[]? cachedStaticReactions;
        private readonly double[]? cachedStaticLoadSum;
        private readonly bool hasStaticLoadSum;

        private void InitializeResponse()
        {
            // Keys come in ascending order, so IndexOf gives each key's position. For example,
            // keys 10, 20 and 30 map to 0, 1 and 2.
            var headings=externalIdToHeading.Keys.ToList();
            foreach (var externalId in headings)
            {
                ExternalIdToHeadingIndex.Add(externalId, headings.IndexOf(externalId));
            }

            // The constructor already rejected an empty case list, so at least one heading exists
            // here.
            MotionResponseExternalId = ExternalIdToHeadingIndex.First().Key;
        }

        private bool HasStaticResponse()
        {
            return cachedStaticDisplacements is not null;
        }
        public virtual IEnumerable<double> GetWaveDirections()
        {
            return externalIdToHeading.Values;
        }
        public virtual IEnumerable<double> GetFrequenciesHz()
        {
            return externalIdToFrequencies.Values.First();
        }
        public virtual ReadOnlySpan<double> ReadDisplacementComplex(int resultCase, int node)
        {
            // A new array on every call, with the six real parts stored before the six imaginary
            // parts.
            var buffer = new double[12]; // 6 real + 6 imaginary parts
            if (!dataSource.TryGetNodalDisplacement(resultCase, node, buffer))
            {
                throw new Exception("Could not read displacement for result case " + resultCase + " and node " + node);
            }
            return buffer;
        }
        public virtual void SetRelevantHeadingIndices(IEnumerable<int> indices)
        {
            // Indices must be in 0..NumberOfWaveDirections-1, or the assignment throws. Duplicate
            // indices have no extra effect.
            IsRelevantHeading = new bool[NumberOfWaveDirections];
            foreach (var index in indices)
            {
                IsRelevantHeading[index] = true;
            }
            
            _ = NumberOfNodes;
            _ = GetNumberOfNodesWithReactionForces();
            _ = GetNodesInternalWithReactionForces();
            
            // Clearing lets repeated calls rebuild the cache for a new set of relevant headings.
            ExternalIdToCachedLoadSum.Clear();
            foreach (var (externalIdKey,resultCases) in ExternalIdToResultCases)
            {
                var coupledHeading = ExternalIdToHeadingIndex[externalIdKey];
                if (!IsRelevantHeading[coupledHeading])
                {
                    // A null placeholder keeps one entry per heading, so the all-directions array
                    // stays aligned with heading indices.
                    ExternalIdToCachedLoadSum.Add(externalIdKey, null);

                    continue;
                }
                
                // Six rows of NumberOfFrequencies values each. Entries stay at zero when a load
                // sum cannot be read.
                ExternalIdToCachedLoadSum.Add(externalIdKey, ArrayExtensions.CreateArray<Complex>(6, NumberOfFrequencies));
            }

            foreach (var resultCase in ResultCasesSorted)
            {

                if (!ResultCaseIdToExternalIdAndUnit.TryGetValue(resultCase, out var resultCaseTuple))
                {
                    throw new Exception("Result case " + resultCase + " not found in the cache.");
                }
                var externalId = resultCaseTuple.externalResultCase;
                var loadCaseIndex = resultCaseTuple.loadCaseIndex;
                var heading = ExternalIdToHeadingIndex[externalId];
                
                // Load sums are read only for relevant headings; their arrays were created in the
                // loop above.
                if (!IsRelevantHeading[heading])
                {
                    continue;
                }
                
                if (TryReadLoadSum(resultCase,true,out var cachedLoadSumRaw))
                {
                    var loadSumCache = ExternalIdToCachedLoadSum[externalId];
                    for(int j = 0; j < 6; j++)
                    {
                        // The raw buffer interleaves real and imaginary parts for each dof, so dof
                        // j reads entries 2j and 2j+1. For example, dof 2 uses entries 4 and 5.
                        loadSumCache[j][loadCaseIndex] = new Complex(cachedLoadSumRaw[j * 2], cachedLoadSumRaw[j * 2 + 1]);
                    }
                }
            }
        }

        private void VerifyThatAllResultCasesHaveTheSameFrequencySets()
        {
            // Every heading's frequency list is compared against the first one.
            var (referenceId, referenceList) = externalIdToFrequencies.First();

            foreach (var (currentId, currentList) in externalIdToFrequencies)
            {
                if (currentId == referenceId)
                    continue;

                // Lists must have the same length and agree term by term within 1e-6 Hz.
                if (referenceList.Count != currentList.Count || !referenceList.Zip(currentList, (f1, f2) => Math.Abs(f1-f2) <= 1e-6).All(x => x))
                {
                    throw new Exception("All result cases do not have the same frequency sets.");
                }
            }
        }
    }


}
