/*
 * Keeps displacements in memory as a map from case id to a map from node id to a six-value array.
 * It also keeps a per-case count of store calls, which AllDisplacementStored compares with the
 * node count given to the constructor. Input given in a local system is converted to global before
 * storage. Reads return scaled copies. ClearResultCaseFromMemory drops a case's data and its
 * count, and the file-related members do nothing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Sestra.API
{
    public class DisplacementMemoryCache : IDisplacementCache
    {
        public DisplacementMemoryCache(int numberOfNodes, Utilities.IDisplacementTransformer displacementTransformer)
        {
            nodeToDisplacement = new ConcurrentDictionary<int, Dictionary<int, double[]>>();
            // The number of stores a case needs before AllDisplacementStored reports it complete.
            numberOfNodalResults = numberOfNodes;
            numberOfNodalResultsForResultCase = new ConcurrentDictionary<int, int>();
            this.displacementTransformer = displacementTransformer;
        }

        public IEnumerable<int> GetResultCases()
        {
            // Yields the stored case ids in ascending order.
            foreach (var resultCase in nodeToDisplacement.Keys.Order())
            {
                yield return resultCase;
            }
        }

        public long GetTemporaryFileSizeBytes()
        {
            return 0;
        }

        public double[] GetDisplacement(int internalNodeId, int resultCase, double conversionFactorLength)
        {
            // An unknown case throws, while an unknown node in a known case falls through to a
            // zero result.
            if (!nodeToDisplacement.TryGetValue(resultCase, out var nodeIdToDisplacementMap))
                throw new Exception("Attempted to GetDisplacement for a result case which does not exist.");
            if (nodeIdToDisplacementMap.TryGetValue(internalNodeId, out var displacement))
            {
                // Cloning keeps the scaling from altering the stored array, which may be the
                // caller's own array (see the else branch in StoreDisplacement).
                var convertToCorrectFormat = (double[])displacement.Clone();
                for (int i = 0; i < 3; i++)
                {
                    convertToCorrectFormat[i] *= conversionFactorLength;
                }
                return convertToCorrectFormat;
            }

            // A node with no stored result in a known case reads as six zeros.
            return new double[6];
        }

        public IDictionary<int, double[]> GetDisplacement(int resultCase, double conversionFactorLength)
        {
            if (!nodeToDisplacement.TryGetValue(resultCase, out var nodeIdToDisplacementMap))
                throw new Exception("Attempted to GetDisplacement for a result case which does not exist.");
            // Returns a converted copy, so the stored map is left as it was.
            var converted = new Dictionary<int, double[]>();
            foreach (var entry in nodeIdToDisplacementMap)
            {
                // Each node goes through the single-node overload, so every value gets the same
                // cloning and scaling of translations.
                converted[entry.Key] = GetDisplacement(entry.Key, resultCase, conversionFactorLength);
            }
            return converted;
        }

        public void StoreDisplacement(int internalNodeId, int resultCase, double[] displacements, bool localCoordinateSystem)
        {
            // The first store for a case creates its node map.
            if (!nodeToDisplacement.TryGetValue(resultCase, out var nodeIdToDisplacementMap))
            {
                nodeIdToDisplacementMap = new Dictionary<int, double[]>();
                nodeToDisplacement.TryAdd(resultCase, nodeIdToDisplacementMap);
            }
            if (localCoordinateSystem)
                if (displacementTransformer.HasTransformation(internalNodeId))
                    nodeIdToDisplacementMap[internalNodeId] =
                        displacementTransformer.GetDisplacementsInGlobalCoordinates(displacements, internalNodeId);
                else
                    throw new Exception(
                        $"It is specified that the node with internal id {internalNodeId} has a local coordinate system, but a transformation (BNDOF) was not found.");
            else
                nodeIdToDisplacementMap[internalNodeId] = displacements;

            // Counts calls, not distinct nodes, so storing the same node twice in a case adds two.
            if (!numberOfNodalResultsForResultCase.ContainsKey(resultCase))
                numberOfNodalResultsForResultCase[resultCase] = 1;
            else
                numberOfNodalResultsForResultCase[resultCase]++;
        }
        public void Flush()
        {
        }

        public void CleanUpFiles()
        {
        }

        public bool AllDisplacementStored(int resultCase)
        {
            // Example: with 100 nodes, a case with 100 store calls returns true, one with 99
            // returns false, and a case never stored returns false.
            if (!numberOfNodalResultsForResultCase.TryGetValue(resultCase, out var numberofNodalResults))
                return false;
            return numberofNodalResults == numberOfNodalResults;
        }

        void IDisplacementCache.ClearResultCaseFromMemory(int caseId)
        {
            // Both maps drop the case, so a later read of it throws and AllDisplacementStored
            // returns false.
            numberOfNodalResultsForResultCase.Remove(caseId, out _);
            nodeToDisplacement.Remove(caseId, out _);
        }

        private ConcurrentDictionary<int, Dictionary<int, double[]>> nodeToDisplacement;
        private ConcurrentDictionary<int, int> numberOfNodalResultsForResultCase;
        private int numberOfNodalResults;
        private Utilities.IDisplacementTransformer displacementTransformer;
    }
}
