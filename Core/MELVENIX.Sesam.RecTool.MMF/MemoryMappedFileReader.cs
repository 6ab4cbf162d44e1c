using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Runtime.CompilerServices;
using static MELVENIX.Sesam.RecTool.MMF.MemoryMappedFileFormat;

namespace MELVENIX.Sesam.RecTool.MMF
{
    /// <summary>
    /// Read-only view over a results file laid out by MemoryMappedFileFormat. All node ids and case
    /// ids taken by the public methods are 1-based.
    /// </summary>
    public class MemoryMappedFileReader : IDisposable
    {
        private MemoryMappedFile mmf;
        private MemoryMappedViewAccessor accessor;
        private FileHeader header;
        private DataIndexEntry[] displacementDataIndex;
        private DataIndexEntry[] reactionForcesIndex;
        public CaseMetadataEntry[] caseMetadata;

        /// <summary>
        /// Maps a reaction node's DataId to the byte offset of its data block. Only reaction nodes
        /// are keys, so a valid node id without reactions is not found here.
        /// </summary>
        private Dictionary<long, long> reactionForcesIndexMapping;

        /// <summary>
        /// Bytes for one node in one case: 6 doubles is 48 bytes when real, 12 doubles is 96 bytes
        /// when complex. These match DisplacementRealRecordSize and DisplacementComplexRecordSize.
        /// </summary>
        private long NumberOfBytesPerNodeAndCase { get; set; }
        private int NumberOfDoublesPerNodeAndCase { get; set; }

        /// <summary>
        /// Initializes a new instance of the MemoryMappedFileReader class with the specified file path.
        /// </summary>
        /// <remarks>The constructor initializes memory-mapped access to the file and reads metadata and
        /// index information required for efficient data access. If the file cannot be found or accessed, an exception
        /// is thrown. The reader should be disposed when no longer needed to release unmanaged resources.</remarks>
        /// <param name="filePath">The path to the memory-mapped file to read. The file must exist and contain data in the expected format;
        /// otherwise, the constructor will throw an exception.</param>
        /// <exception cref="FileNotFoundException">Thrown if the specified file does not exist at the provided path.</exception>
        public MemoryMappedFileReader(string filePath)
        {
            // Checking first gives a clear FileNotFoundException before any mapping is attempted.
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException($"File not found: {filePath}");
            }

            try
            {
                mmf = MemoryMappedFile.CreateFromFile(
                    filePath,
                    FileMode.Open,
                    null,  // no map name - create from file
                    0,     // use entire file
                    MemoryMappedFileAccess.Read);

                // Offset 0 with size 0 maps the view over the whole file. The reads below then use
                // absolute file offsets.
                accessor = mmf.CreateViewAccessor(0, 0, MemoryMappedFileAccess.Read);

                // Order matters here. Every later read takes its counts and offsets from the
                // header, and ReadHeader also sets the block sizes the getters use.
                ReadHeader();
                ReadDisplacementDataIndex();
                ReadReactionForcesIndex();
                ReadCaseMetadata();
            }
            catch
            {
                // A failed header check or a failed read must not leave the map or view open. The
                // exception is rethrown after cleanup.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Gets the identifiers of all nodes that have associated reaction force data.
        /// Node are listed in the order they are stored in the underlying data source.
        /// </summary>
        public int[] NodesWithReactionForces { get; private set; }

        /// <summary>
        /// Gets the total number of nodes defined for the associated object.
        /// </summary>
        public long NumberOfNodes => header.NumberOfNodes;
        /// <summary>
        /// Gets the total number of result cases available for analysis.
        /// </summary>
        public long NumberOfResultCases => header.NumberOfResultCases;
        /// <summary>
        /// Gets the total number of elements defined in the underlying data structure.
        /// </summary>
        public long NumberOfElements => header.NumberOfElements;
        /// <summary>
        /// Gets the total number of nodes that have associated reaction forces in the current analysis.
        /// </summary>
        public long NumberOfReactionForceNodes => header.NumberOfReactionForceNodes;
        /// <summary>
        /// Gets a value indicating whether the model contains cases with complex results.
        /// </summary>
        public long HasComplexResultCases => header.HasComplexResultCases;
        /// <summary>
        /// Gets the number of degrees of freedom (DOFs assumed to be always 6) available for each node.
        /// </summary>
        public long NumberOfDofsPerNode => header.NumberOfDofs;
        /// <summary>
        /// Gets the size of the data block (in bytes) allocated for each node in the mesh.
        /// </summary>
        public int NodalDataBlockSize { get; private set; }

        /// <summary>
        /// Retrieves displacement data for all result cases for the specified node.
        /// </summary>
        /// <param name="nodeId">The unique identifier of the node for which to retrieve displacement data. Must be in the range [1, number of
        /// nodes in dataset].</param>
        /// <param name="buffer">A caller-allocated array that receives the displacement data for the specified node. The array must have a
        /// length of at least <see cref="NodalDataBlockSize"/>.</param>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if <paramref name="nodeId"/> is less than 1 or greater than NumberOfNodes in the dataset.</exception>
        public void GetDisplacementsForNode(long nodeId, double[] buffer)
        {
            CheckValidNodeId(nodeId);

            // The displacement index holds one entry per node in ascending order, so node id n
            // sits at index n - 1.
            long i = nodeId - 1;
            long offset = displacementDataIndex[i].DataOffset;
            // The count passed to ReadArray is in doubles, not bytes. With 3 real cases the read
            // is 3 * 6 = 18 doubles, and the buffer must hold that many.
            accessor.ReadArray(offset, buffer, 0, NodalDataBlockSize);
        }

        /// <summary>
        /// Retrieves the displacement data for a specific node and result case.
        /// </summary>
        /// <param name="caseId">The caseId.</param>
        /// <param name="nodeId">The unique identifier of the node for which to retrieve displacement data. Must be in the range [1, number of
        /// nodes in dataset].</param>
        /// <param name="buffer">A caller-allocated array that receives the displacement data for the specified node and result case. The
        /// array must have a length of at least NumberOfDofsPerNode .</param>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if <paramref name="nodeId"/> is not in the valid range.</exception>
        public void GetDisplacementsForCaseAndNode(long caseId, long nodeId, double[] buffer)
        {
            CheckValidNodeId(nodeId);

            long i = nodeId - 1;
            long offset = displacementDataIndex[i].DataOffset;
            // Cases for one node are stored one after another. For example, case 3 with real
            // results starts 2 * 48 = 96 bytes after the node's offset.
            long additionalOffset = GetAdditionalOffsetToCase(caseId);
            accessor.ReadArray(offset + additionalOffset, buffer, 0, NumberOfDoublesPerNodeAndCase);
        }

        /// <summary>
        /// Retrieves the sum of loads for all result cases.
        /// </summary>
        /// <param name="buffer">A double array that receives the load sum values for each case. The length of this array determines how many
        /// case sums are retrieved; it must be at least as large as the total number of cases.</param>
        public void GetLoadSums(double[] buffer)
        {
            // The number of doubles read comes from the buffer length, not from the header. The
            // caller decides how much is read.
            long offset = header.LoadSumsOffset;
            accessor.ReadArray(offset, buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Retrieves the load sums for the specified case and stores them in the provided buffer.
        /// </summary>
        /// <param name="caseId">The identifier of the case for which to retrieve load sums.</param>
        /// <param name="buffer">A double array that receives the load sum values for the specified case. The array must have a length of at
        /// least NumberOfDofsPerNode .</param>
        public void GetLoadSumsForCase(long caseId, double[] buffer)
        {
            long offset = header.LoadSumsOffset;
            long additionalOffset = GetAdditionalOffsetToCase(caseId);
            // Load sums use the same per-case stride as one node's displacements.
            accessor.ReadArray(offset + additionalOffset, buffer, 0, NumberOfDoublesPerNodeAndCase);
        }

        /// <summary>
        /// Retrieves the reaction forces for all result cases at the specified node and stores them in the provided buffer.
        /// </summary>
        /// <param name="nodeId">The identifier of the node for which to retrieve reaction forces. Must correspond to a valid node in the dataset.</param>
        /// <param name="buffer">An array of doubles that will be populated with the reaction force values for the specified node. The array
        /// must have sufficient length to accommodate the expected number of reaction force values.</param>
        public void GetReactionForcesForNode(long nodeId, double[] buffer)
        {
            // This passes for any node in 1..NumberOfNodes. A node absent from
            // reactionForcesIndexMapping makes the dictionary lookup throw KeyNotFoundException.
            CheckValidNodeId(nodeId);

            long offset = reactionForcesIndexMapping[nodeId];
            accessor.ReadArray(offset, buffer, 0, NodalDataBlockSize);
        }

        /// <summary>
        /// Retrieves the reaction forces for a specific node and result case.
        /// </summary>
        /// <param name="caseId">The identifier of the analysis case for which to retrieve reaction forces.</param>
        /// <param name="nodeId">The unique identifier of the node for which to retrieve reaction forces. Must correspond to an existing node.</param>
        /// <param name="buffer">A double array to receive the reaction force values for the specified node and case. The array must have a
        /// length of at least NumberOfDofsPerNode to hold the expected data.</param>
        public void GetReactionForcesForCaseAndNode(long caseId, long nodeId, double[] buffer)
        {
            CheckValidNodeId(nodeId);

            long offset = reactionForcesIndexMapping[nodeId];

            long additionalOffset = GetAdditionalOffsetToCase(caseId);
            accessor.ReadArray(offset + additionalOffset, buffer, 0, NumberOfDoublesPerNodeAndCase);
        }

        /// <summary>
        /// Releases all resources used by the current instance of the <see cref="MemoryMappedFileReader"/> class.
        /// </summary>
        /// <remarks>Call this method to release unmanaged resources held by the <see cref="MemoryMappedFileReader"/>
        /// instance. After calling <see cref="Dispose"/>, the reader cannot be used to access memory-mapped file
        /// contents.</remarks>
        public void Dispose()
        {
            // Null-conditional calls let Dispose run from the constructor's catch block before
            // both objects exist. They also make repeated calls harmless.
            accessor?.Dispose();
            mmf?.Dispose();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private long GetAdditionalOffsetToCase(long caseId) => (caseId - 1) * NumberOfBytesPerNodeAndCase;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void CheckValidNodeId(long nodeId)
        {
            if (nodeId < 1 || nodeId > header.NumberOfNodes)
            {
                throw new ArgumentOutOfRangeException(nameof(nodeId));
            }
        }

        private void ReadHeader()
        {
            FileHeader[] headerBuffer = new FileHeader[1];
            accessor.ReadArray(0, headerBuffer, 0, headerBuffer.Length);
            header = headerBuffer[0];

            if (!header.ValidateHeader())
            {
                throw new InvalidOperationException(
                    $"Invalid MMF file: magic=0x{header.MagicNumber:X8}, version={header.Version}");
            }

            // Complex results interleave a real and an imaginary value for each DOF, which doubles
            // the count per case. Only a flag value of exactly 1 counts as complex.
            NumberOfDoublesPerNodeAndCase = (int)header.NumberOfDofs * (header.HasComplexResultCases == 1 ? 2 : 1);
            NumberOfBytesPerNodeAndCase = 8 * NumberOfDoublesPerNodeAndCase;
            // The result is in doubles despite the name. For example, 10 cases * 6 = 60 doubles
            // per node.
            NodalDataBlockSize = (int)(header.NumberOfResultCases * NumberOfDoublesPerNodeAndCase);
        }

        private void ReadDisplacementDataIndex()
        {
            // One entry per node, so the array length also sets the bound that CheckValidNodeId
            // relies on.
            displacementDataIndex = new DataIndexEntry[header.NumberOfNodes];

            long startOffset = header.DisplacementDataIndexOffset;
            accessor.ReadArray(startOffset, displacementDataIndex, 0, displacementDataIndex.Length);
        }

        private void ReadReactionForcesIndex()
        {
            reactionForcesIndex = new DataIndexEntry[header.NumberOfReactionForceNodes];

            long startOffset = header.ReactionForcesIndexOffset;
            accessor.ReadArray(startOffset, reactionForcesIndex, 0, reactionForcesIndex.Length);

            reactionForcesIndexMapping = new Dictionary<long, long>((int)header.NumberOfReactionForceNodes);

            foreach (var entry in reactionForcesIndex)
            {
                // Indexer assignment means a repeated DataId keeps the last offset read. It does
                // not throw.
                reactionForcesIndexMapping[entry.DataId] = entry.DataOffset;
            }
            // The narrowing cast to int assumes node ids fit in 32 bits. Order follows the
            // dictionary's enumeration, which is insertion order while nothing has been removed.
            NodesWithReactionForces = reactionForcesIndexMapping.Keys.Select(id => (int)id).ToArray();
        }

        private void ReadCaseMetadata()
        {
            caseMetadata = new CaseMetadataEntry[header.NumberOfResultCases];

            long startOffset = header.CaseMetadataOffset;
            accessor.ReadArray(startOffset, caseMetadata, 0, caseMetadata.Length);
        }
    }
}
