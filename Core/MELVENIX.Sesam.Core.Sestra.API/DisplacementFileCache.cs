/*
 * Keeps six-value nodal displacements for each result case in a temporary binary file in the
 * working folder, at a fixed slot for each pair of node and case. The constructor gives each
 * relevant node a dense 1-based index. TryGetByteOffset turns that index and the case id into a
 * byte position. StoreDisplacement converts local-system input to global, then writes 48 bytes at
 * that position, and GetDisplacement reads them back and scales the translations. One lock guards
 * the shared stream position and read buffer. CleanUpFiles closes and deletes the file.
 */
using System;
using System.IO;

namespace MELVENIX.Sesam.Core.Sestra.API
{
    public class DisplacementFileCache : IDisplacementCache
    {
        public DisplacementFileCache(int numberOfNodes, System.Collections.Generic.IEnumerable<int> relevantNodes, string workingFolder, MELVENIX.Sesam.Core.Sestra.Utilities.IDisplacementTransformer displacementTransformer)
        {
            resultCases = new System.Collections.Generic.SortedSet<int>();
            // The name is a new GUID with an .srs extension, and FileMode.CreateNew throws an
            // IOException if that file already exists.
            displacementFileName = Path.Combine(workingFolder, Guid.NewGuid().ToString() + ".srs");
            displacementFile = new FileStream(displacementFileName, FileMode.CreateNew);
            // 48 bytes hold six doubles of 8 bytes each, which is exactly one node's slot.
            readBuffer = new byte[48];
            // Indexed by node id minus one; an entry left at zero marks a node that is not
            // relevant.
            nodeMap = new int[numberOfNodes];
            this.displacementTransformer = displacementTransformer;
            // Example: relevantNodes {3, 7} sets nodeMap[2] = 1 and nodeMap[6] = 2, leaving the
            // counter at 3. Node ids must lie in 1..numberOfNodes, or the indexing throws.
            int tempNumberOfNodes = 1;
            foreach (var node in relevantNodes)
            {
                nodeMap[node - 1] = tempNumberOfNodes++;
            }
            // The field now holds the count of relevant nodes, not the constructor argument, and
            // it sets the stride of each case block.
            this.numberOfNodes = tempNumberOfNodes - 1;
        }

        /// <summary>
        /// Nothing to release, because the data lives in the file rather than in memory.
        /// </summary>
        void IDisplacementCache.ClearResultCaseFromMemory(int caseId)
        {
        }

        public long GetTemporaryFileSizeBytes()
        {
            // The length grows with the furthest slot written, so storing a high case id makes the
            // file large even when lower cases are empty.
            return displacementFile.Length;
        }
        public System.Collections.Generic.IEnumerable<int> GetResultCases()
        {
            // Returns the live sorted set itself, so ids come in ascending order.
            return resultCases;
        }

        public double[] GetDisplacement(int internalNodeId, int resultCase, double conversionFactorLength)
        {
            double[] displacement = new double[6];
            // The seek and the read share the stream position and readBuffer, so they must not
            // interleave with another thread.
            lock (streamLock)
            {
                if (TryGetByteOffset(internalNodeId, resultCase, out long byteOffset))
                {
                    displacementFile.Seek(byteOffset, System.IO.SeekOrigin.Begin);
                    int bytesRead = displacementFile.Read(readBuffer, 0, readBuffer.Length);
                    // A short read, such as a slot at or past the end of the file, leaves the
                    // missing values as zero instead of stale bytes.
                    System.Array.Clear(readBuffer, bytesRead, readBuffer.Length - bytesRead);
                    System.Buffer.BlockCopy(readBuffer, 0, displacement, 0, 48);
                    // Only the three translations are scaled by the length factor; the rotations
                    // in indices 3 to 5 stay as stored.
                    for (int index = 0; index < 3; index++)
                    {
                        displacement[index] *= conversionFactorLength;
                    }
                }
                else
                    throw new Exception("Displacements cannot be found for internal node number " + internalNodeId + ".");
            }
            return displacement;
        }

        public System.Collections.Generic.IDictionary<int, double[]> GetDisplacement(int resultCase, double conversionFactorLength)
        {
            throw new Exception("Not supported.");
        }

        public void StoreDisplacement(int internalNodeId, int resultCase, double[] displacements, bool localCoordinateSystem)
        {
            if (displacements.Length != 6)
                throw new Exception("displacements.Length != 6");
            // Global input is written as given; local input is replaced by the transformer's
            // global result.
            var globAsArray = displacements;
            if (localCoordinateSystem) 
                if (displacementTransformer.HasTransformation(internalNodeId))
                    globAsArray = displacementTransformer.GetDisplacementsInGlobalCoordinates(displacements, internalNodeId);
                else
                    throw new Exception("It is specified that the node has a local coordinate system, but a transformation matrix is not found.");
            // SortedSet is not thread-safe, so adding the case id shares the stream lock.
            lock (streamLock)
            {
                resultCases.Add(resultCase);
                // A node outside the relevant set is skipped silently, but its case id has already
                // been recorded above.
                if (TryGetByteOffset(internalNodeId, resultCase, out long byteOffset))
                {
                    displacementFile.Seek(byteOffset, System.IO.SeekOrigin.Begin);
                    var byteData = new byte[8 * globAsArray.Length];
                    System.Buffer.BlockCopy(globAsArray, 0, byteData, 0, byteData.Length);
                    displacementFile.Write(byteData, 0, byteData.Length);
                }
            }
        }

        public void Flush()
        {
            displacementFile.Flush();
        }

        public void CleanUpFiles()
        {
            displacementFile.Dispose();
            // Disposing first closes the handle that the stream holds open on the file before it
            // is deleted.
            File.Delete(displacementFileName);
        }

        public bool AllDisplacementStored(int resultCase)
        {
            throw new NotSupportedException();
        }

        private readonly object streamLock = new();
        private readonly FileStream displacementFile;
        private readonly string displacementFileName;
        private readonly int numberOfNodes;
        private readonly System.Collections.Generic.SortedSet<int> resultCases;
        private readonly byte[] readBuffer;
        private readonly int[] nodeMap;
        private readonly Utilities.IDisplacementTransformer displacementTransformer;

        /// <summary>
        /// Lays the file out case by case, each case a block of 6 × relevant nodes doubles.
        /// Example: with 2 relevant nodes, dense index 2 and case 3, the offset is 6 + 12 × 2 = 30
        /// doubles, which is 240 bytes. Case ids are taken as starting at 1.
        /// </summary>
        private bool TryGetByteOffset(int nodeId, int caseId, out long offset)
        {
            int accessNodeId = nodeMap[nodeId - 1];
            if (accessNodeId > 0)
            {
                offset = (6 * (accessNodeId - 1)) + (long)((caseId - 1) * 6) * numberOfNodes;
                offset *= 8;
                return true;
            }
            offset = -1;
            return false;
        }
    }
}
