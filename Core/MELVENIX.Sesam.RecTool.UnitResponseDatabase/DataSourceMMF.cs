/*
 * Serves unit-response results (displacements, reaction forces, load sums and per-case metadata)
 * from a binary file read through MemoryMappedFileReader, behind the IDataSource interface. The
 * constructor reads the header counts once, builds the metadata list and a per-node table of which
 * nodes have reaction forces. Single-case queries read into a per-thread scratch buffer and then
 * copy into the caller's array. When the file holds complex data, real cases are reduced to their
 * real parts. All-case queries hand the caller's array straight to the reader, in node-major
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MELVENIX.Sesam.RecTool.Commons;
using MELVENIX.Sesam.RecTool.MMF;

namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase
{
    public class DataSourceMMF : IDataSource, IDisposable
    {
        /// <summary>
        /// Owns the mapped file for the lifetime of this object and is released in Dispose.
        /// </summary>
        private readonly MemoryMappedFileReader reader;
        private readonly int[] nodesWithReactionForces;
        private readonly List<ResultCaseMetadata> resultCaseMetadata = new List<ResultCaseMetadata>();

        /// <summary>
        /// Indexed by internal node number minus one; true marks a node listed by the reader as
        /// having reaction forces.
        /// </summary>
        private bool[] reactionForces;
        private bool isComplexDatabase;
        /// <summary>
        /// Width of one case-and-node record in the file: twice the dofs when the file has any
        /// complex case, because values are then stored as real/imaginary pairs.
        /// </summary>
        private int numberOfDoublesPerCaseAndNodeToReadFromDatabase;
        
        /// <summary>
        /// Each thread gets its own scratch buffer, so concurrent single-case reads do not
        /// overwrite one another's data.
        /// </summary>
        [ThreadStatic]
        private static double[] t_dataBuffer;

        public DataSourceMMF(string filePath)
        {
            reader = new MemoryMappedFileReader(filePath);

            NumberOfDofsPerNode = (int) reader.NumberOfDofsPerNode;
            NumberOfElements = (int) reader.NumberOfElements;
            NumberOfNodes = (int) reader.NumberOfNodes;
            // NumberOfResultCases must be set before the next line, because the metadata loop runs
            // from 1 to this count.
            NumberOfResultCases = (int) reader.NumberOfResultCases;
            
            resultCaseMetadata = GetAllResultCaseMetadataInternal();

            nodesWithReactionForces = reader.NodesWithReactionForces;
            isComplexDatabase = reader.HasComplexResultCases == 1;

            NodalDataBlockSize = reader.NodalDataBlockSize;

            numberOfDoublesPerCaseAndNodeToReadFromDatabase = isComplexDatabase ? 2 * NumberOfDofsPerNode : NumberOfDofsPerNode;

            reactionForces = new bool[NumberOfNodes];
            foreach (int nodeNumberInternal in nodesWithReactionForces)
            {
                // Internal node numbers are one-based, so node 1 sets slot 0; a number outside
                // 1..NumberOfNodes throws IndexOutOfRangeException.
                reactionForces[nodeNumberInternal - 1] = true;
            }
            
            FileName = Path.GetFileName(filePath);
        }

        public string FileName { get; private set; }

        public PrecomputeDataStorageOrder StorageOrder => PrecomputeDataStorageOrder.NodeOrElementMajor;

        public int NumberOfNodes { get; private set; }

        public int NumberOfElements { get; private set; }

        public int NumberOfDofsPerNode { get; set; }

        public int NumberOfResultCases { get; private set; }

        public int NodalDataBlockSize { get; private set; }

        public static bool IsSupportedFileExtension(string fileExtension)
        {
            return string.Equals(fileExtension, ".bin", StringComparison.OrdinalIgnoreCase);
        }

        public IEnumerable<int> GetNodesInternalWithReactionForces()
        {
            return nodesWithReactionForces;
        }

        public bool TryGetNodalDisplacement(int resultCase, int nodeNumber, double[] displacement)
        {
            ArrayExtensions.EnsureArrayAtLeast(ref t_dataBuffer, numberOfDoublesPerCaseAndNodeToReadFromDatabase);

            // The reader fills a full-width record: for example 12 doubles for 6 dofs in a complex
            // file. Only that prefix is handed on, so a larger leftover buffer does not leak stale
            // values.
            reader.GetDisplacementsForCaseAndNode(resultCase, nodeNumber, t_dataBuffer);
            CopyRealOrComplexForResultCase(resultCase, t_dataBuffer.AsSpan(0, numberOfDoublesPerCaseAndNodeToReadFromDatabase), displacement);
            return true;
        }

        public bool TryGetNodalReactionForce(int resultCase, int nodeNumber, double[] reaction)
        {
            // Nodes without reaction forces return false without touching the file or the caller's
            // array.
            if (NodeHasReactionForces(nodeNumber))
            {
                ArrayExtensions.EnsureArrayAtLeast(ref t_dataBuffer, numberOfDoublesPerCaseAndNodeToReadFromDatabase);

                reader.GetReactionForcesForCaseAndNode(resultCase, nodeNumber, t_dataBuffer);
                CopyRealOrComplexForResultCase(resultCase, t_dataBuffer.AsSpan(0, numberOfDoublesPerCaseAndNodeToReadFromDatabase), reaction);
                return true;
            }
            return false;
        }

        public bool TryGetLoadSum(int resultCase, double[] loadSum)
        {
            ArrayExtensions.EnsureArrayAtLeast(ref t_dataBuffer, numberOfDoublesPerCaseAndNodeToReadFromDatabase);

            reader.GetLoadSumsForCase(resultCase, t_dataBuffer);
            CopyRealOrComplexForResultCase(resultCase, t_dataBuffer.AsSpan(0, numberOfDoublesPerCaseAndNodeToReadFromDatabase), loadSum);
            return true;
        }
        
        public bool TryGetNodalDisplacementAllResultCases(int nodeNumber, double[] displacement)
        {
            // Writes all cases for the node in the file's own layout, with no real/complex
            // reduction, so the array must be sized for NodalDataBlockSize.
            reader.GetDisplacementsForNode(nodeNumber, displacement);
            return true;
        }

        public bool TryGetNodalReactionForceAllResultCases(int nodeNumber, double[] reaction)
        {
            if (NodeHasReactionForces(nodeNumber))
            {
                reader.GetReactionForcesForNode(nodeNumber, reaction);
                return true;
            }
            return false;
        }

        public bool TryGetLoadSumAllResultCases(double[] loadSum)
        {
            throw new NotImplementedException("");
        }


        public IEnumerable<ResultCaseMetadata> GetAllResultCaseMetadata()
        {
            return resultCaseMetadata;
        }
        
        private bool CaseIsComplex(int resultCaseId)
        {
            // Relies on the list being built in internal-id order 1..N, so case id k sits at index
            // k-1.
            return resultCaseMetadata[resultCaseId - 1].Complex;
        }

        private List<ResultCaseMetadata> GetAllResultCaseMetadataInternal()
        {
            List<ResultCaseMetadata> metadataResult = new List<ResultCaseMetadata>();
            
            // Case ids are one-based and match the position in the reader's metadata array plus
            // one.
            for (int i = 1; i <= NumberOfResultCases; i++)
            {
                var caseMetadata = reader.caseMetadata[i - 1];
                var metadata = new ResultCaseMetadata()
                {
                    ResultCaseIdInternal = i,
                    ResultCaseIdExternal = (int) (caseMetadata.ExternalId),
                    WaveDirectionRad = caseMetadata.WaveHeading,
                    Frequency = caseMetadata.WaveFrequency,
                    Complex = (caseMetadata.IsComplex == 1)
                };

                metadataResult.Add(metadata);
            }

            return metadataResult;
        }

        private void CopyRealOrComplexForResultCase(int resultCaseId, Span<double> input, Span<double> output)
        {
            // In a complex file, a real case is still stored as pairs. With 6 dofs, output[0..5]
            // takes input[0], input[2], …, input[10] and drops the interleaved imaginary slots.
            if (isComplexDatabase && !CaseIsComplex(resultCaseId))
            {
                for (int j = 0; j < NumberOfDofsPerNode; j++)
                {
                    output[j] = input[2 * j];
                }
            }
            else
            {
                // Copies the whole record, so output must be at least as long as input, or
                // Span.CopyTo throws ArgumentException.
                input.CopyTo(output);
            }
        }

        private bool NodeHasReactionForces(int nodeNumber)
        {
            return reactionForces[nodeNumber - 1];
        }

        public void Dispose()
        {
            reader?.Dispose();
        }
    }
}
