/*
 * Converts a SIN result file, read through ISifDataReader, into a fixed-layout binary file holding
 * nodal displacements, load sums and reaction forces, plus index tables that give each node's byte
 * offset. ConvertSinToBinary runs two phases. First, Initialize counts nodes, result cases and
 * reaction-force nodes and allocates arrays, and Validate checks the nodes. The header offsets,
 * index tables and case metadata are then built and written. Second, the displacement, load sum
 * and reaction force blocks are read and written at the offsets the header computed. All steps
 * share instance fields, so they must run in the order the local functions call them.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.IO;
using Microsoft.Extensions.Logging;
using System.Diagnostics;
using System.Text;

using Gnode = MELVENIX.Sesam.SifApi.DataTypes.Gnode;
using Rdnodrea = MELVENIX.Sesam.SifApi.DataTypes.Rdnodrea;
using Rdresref = MELVENIX.Sesam.SifApi.DataTypes.Rdresref;
using Rvnodrea = MELVENIX.Sesam.SifApi.DataTypes.Rvnodrea;

namespace MELVENIX.Sesam.RecTool.MMF.Converter
{
    using static MemoryMappedFileFormat;

    public class MemoryMappedFileConverter
    {
        private long numberOfNodes;
        private long numberOfResultCases;
        private long numberOfElements;
        /// <summary>
        /// Sorted, distinct node ids that have at least one RVNODREA record; its length sizes the
        /// reaction-force index and data arrays.
        /// </summary>
        private int[] nodesWithReactionForces;
        private bool hasComplexResultCases;
        /// <summary>
        /// Byte stride of one node's block, covering all result cases; used for both the
        /// displacement and reaction-force index offsets.
        /// </summary>
        private long dataOffset;
        private FileHeader header;
        private DataIndexEntry[] displacementDataIndexEntries;
        private DataIndexEntry[] reactionForcesIndexEntries;
        private CaseMetadataEntry[] caseMetadataEntries;
        private DisplacementRecord[] loadSumsEntries;
        /// <summary>
        /// Indexed [position in nodesWithReactionForces, case - 1].
        /// </summary>
        private DisplacementRecord[,] reactionForcesEntries;
        /// <summary>
        /// Cache for one chunk of nodes, indexed [node - first node of chunk, case - 1]; its rows
        /// are reused by every chunk.
        /// </summary>
        private DisplacementRecord[,] displacementEntries;
        private int nodalDisplacementChunkSize;
        private readonly int minNumberOfNodalDisplacementChunks = 10;
        private readonly int maxNumberOfNodesInDisplacementChunks = 1000;
        private readonly ILogger logger;

        public MemoryMappedFileConverter(ILogger? logger = null)
        {
            // Without a logger, a console logger is created, so progress and warnings are always
            // emitted somewhere.
            this.logger = logger ?? LoggerFactory.Create(builder => builder.AddConsole()).CreateLogger<MemoryMappedFileConverter>();
        }

        public void ConvertSinToBinary(string sinFilePath, string binFilePath)
        {
            this.logger.LogInformation($"Converting SIN file {sinFilePath} to optimized binary file...");
            var stopwatch = Stopwatch.StartNew();
            using FileStream fileStream = new(binFilePath, FileMode.Create, FileAccess.Write, FileShare.None);
            using BinaryWriter writer = new(fileStream);

            this.logger.LogInformation($"    Opening {sinFilePath}");
            using ISifDataReader reader = SesamDataFactory.CreateReader(sinFilePath);
            // A nonzero code from CreateModel aborts before any data is written, leaving only the
            // empty file created above.
            int returnCode = reader.CreateModel();
            if (returnCode != 0)
            {
                throw new Exception("Failed to create model from SIN file.");
            }

            this.logger.LogInformation($"    Writing data to optimized file {binFilePath}");
            // The header phase must come first: it fills header offsets and caseMetadataEntries,
            // which the data phase reads when seeking and when building reaction forces.
            BuildAndWriteHeaderAndIndexationData(reader, writer);
            BuildAndWriteData(reader, writer, header.NumberOfNodes);

            stopwatch.Stop();
            StringBuilder sb = new();
            sb.AppendLine("Conversion complete!");
            sb.AppendLine($"  Optimized binary file: {binFilePath}");
            sb.AppendLine($"  SIN-file size: {new FileInfo(sinFilePath).Length / 1024 / 1024} MB");
            sb.AppendLine($"  Optimized binary file size: {new FileInfo(binFilePath).Length / 1024 / 1024} MB");
            sb.AppendLine($"  Conversion time: {stopwatch.Elapsed.TotalSeconds:F2} seconds");
            this.logger.LogInformation(sb.ToString());
            return;

            void BuildAndWriteHeaderAndIndexationData(ISifDataReader reader, BinaryWriter writer)
            {
                this.logger.LogInformation($"    Converting header and indexation data ...");
                Initialize(reader);
                Validate(reader);
                BuildHeader();
                BuildDisplacementsDataIndex();
                BuildReactionForcesIndex();
                BuildCaseMetadata(reader);
                WriteHeader(writer);
                WriteDisplacementDataIndex(fileStream, writer);
                WriteReactionForcesIndex(fileStream, writer);
                WriteCaseMetadata(fileStream, writer);
            }

            void BuildAndWriteData(ISifDataReader reader, BinaryWriter writer, long numberOfNodes)
            {
                this.logger.LogInformation($"    Converting displacements ...");
                ReadWriteDisplacementData(reader, fileStream, writer);
                this.logger.LogInformation($"    Converting load sums forces ...");
                BuildLoadSum(reader);
                WriteLoadSums(fileStream, writer);
                this.logger.LogInformation($"    Converting reaction forces ...");
                BuildReactionForcesData(reader);
                WriteReactionForces(fileStream, writer);
            }
        }

        private void Initialize(ISifDataReader reader)
        {
            numberOfNodes = reader.GetCount("GNODE   ");
            numberOfResultCases = reader.GetCount("RDRESREF");
            numberOfElements = reader.GetCount("GELMNT1 ");

            nodesWithReactionForces = GetNodesWithReactionForces(reader);
            hasComplexResultCases = HasComplexResultCases(reader);
            // Each case stores 6 dofs of 8-byte doubles, so 48 bytes, or 96 when real and
            // imaginary parts are both stored. For example, 3 complex cases give a stride of 288
            // bytes. WriteDisplacementRecordEntry must write exactly this many bytes per case.
            dataOffset = (hasComplexResultCases ? 96 : 48) * numberOfResultCases;
            displacementDataIndexEntries = new DataIndexEntry[numberOfNodes];
            reactionForcesIndexEntries = new DataIndexEntry[nodesWithReactionForces.Length];
            caseMetadataEntries = new CaseMetadataEntry[numberOfResultCases];
            loadSumsEntries = new DisplacementRecord[numberOfResultCases];
            reactionForcesEntries = new DisplacementRecord[nodesWithReactionForces.Length, numberOfResultCases];

            // Aims for at least 10 chunks but caps a chunk at 1000 nodes. For example, 35 nodes
            // give ceil(3.5) = 4 nodes per chunk, and 25000 nodes give min(1000, 2500) = 1000.
            nodalDisplacementChunkSize = Math.Min(maxNumberOfNodesInDisplacementChunks, (int)Math.Ceiling((double)numberOfNodes / minNumberOfNodalDisplacementChunks));
            displacementEntries = new DisplacementRecord[nodalDisplacementChunkSize, numberOfResultCases];
        }

        private void BuildHeader()
        {
            header = new FileHeader
            {
                MagicNumber = 0x464D4D44,
                Version = 1,
                NumberOfNodes = numberOfNodes,
                NumberOfResultCases = numberOfResultCases,
                NumberOfElements = numberOfElements,
                NumberOfDofs = 6,
                NumberOfReactionForceNodes = nodesWithReactionForces.Length,
                HasComplexResultCases = hasComplexResultCases ? 1 : 0,
                DisplacementDataIndexOffset = 0,
                ReactionForcesIndexOffset = 0,
                CaseMetadataOffset = 0,
                DisplacementDataOffset = 0,
                LoadSumsOffset = 0,
                ReactionForcesOffset = 0,
            };
            // CalculateOffsets replaces the zero offsets above; the index builders below depend on
            // DisplacementDataOffset and ReactionForcesOffset being set.
            header.CalculateOffsets();
        }

        private void BuildDisplacementsDataIndex()
        {
            long dataOffset = header.DisplacementDataOffset;
            // Node ids here are the internal numbers 1..numberOfNodes, the same ones Validate and
            // ReadWriteDisplacementData use.
            for (int i = 1; i <= numberOfNodes; i++)
            {
                displacementDataIndexEntries[i - 1] = new DataIndexEntry
                {
                    DataId = i,
                    DataOffset = dataOffset
                };
                // Consecutive nodes are packed with no gap. For example, with a 144-byte stride,
                // node 3 sits at DisplacementDataOffset + 288.
                dataOffset += this.dataOffset;
            }
        }

        private void BuildReactionForcesIndex()
        {
            // Same layout as the displacement index, but DataId is the real node id taken from the
            // sorted list, and offsets start at the reaction-force block.
            long dataOffset = header.ReactionForcesOffset;
            for (int i = 0; i < nodesWithReactionForces.Length; i++)
            {
                reactionForcesIndexEntries[i] = new DataIndexEntry
                {
                    DataId = nodesWithReactionForces[i],
                    DataOffset = dataOffset
                };
                dataOffset += this.dataOffset;
            }
        }

        private void BuildCaseMetadata(ISifDataReader reader)
        {
            for (int i = 1; i <= numberOfResultCases; i++)
            {
                ISifData data_rdresref = reader.ReadData("RDRESREF", new long[] { i })[0];
                Rdresref rdresref = new(data_rdresref.Data);

                // Frequency and heading are looked up only for complex cases; real cases store 0
                // for both.
                bool isComplex = rdresref.Icompl == 1;
                caseMetadataEntries[i - 1] = new CaseMetadataEntry
                {
                    WaveFrequency = isComplex ? GetRdresrefFrequency(rdresref) : 0,
                    WaveHeading = isComplex ? GetRdresrefHeading(rdresref) : 0,
                    ExternalId = rdresref.Ieres,
                    IsComplex = isComplex ? 1 : 0
                };
            }
        }

        private void ReadWriteDisplacementData(ISifDataReader reader, FileStream fileStream, BinaryWriter writer)
        {
            long[] rcyxyz = new long[2];
            long numberOfProgessSteps = Math.Max(1, numberOfResultCases * numberOfNodes / 10);

            // Writing is sequential from here, since chunks are emitted in node order and each
            // chunk writes node-major, matching the index stride.
            fileStream.Seek(header.DisplacementDataOffset, SeekOrigin.Begin);
            for (int offsetNode = 1; offsetNode <= numberOfNodes; offsetNode += nodalDisplacementChunkSize)
            {
                // The last chunk may be short. For example, with 35 nodes and a chunk size of 4,
                // the chunk starting at node 33 holds min(4, 36 - 33) = 3 nodes.
                int numberOfNodesInBlock = Math.Min(nodalDisplacementChunkSize, (int)numberOfNodes + 1 - offsetNode);
                for (int resultCaseId = 1; resultCaseId <= numberOfResultCases; resultCaseId++)
                {
                    for (int i = 0; i < numberOfNodesInBlock; i++)
                    {
                        int nodeId = i + offsetNode;
                        rcyxyz[0] = resultCaseId;
                        rcyxyz[1] = nodeId;
                        // The RVNODDIS key is [case, node], and the first returned record is used.
                        double[] data_rvnoddis = reader.ReadData("RVNODDIS", rcyxyz)[0].Data;
                        displacementEntries[nodeId - offsetNode, resultCaseId - 1] = DisplacementRecord.FromDataElement(data_rvnoddis, StartIndex.StartAtIvalue);

                        // A progress percentage is logged only when this running count is a
                        // multiple of numberOfProgessSteps, about one tenth of cases × nodes.
                        long count = nodeId * numberOfResultCases + resultCaseId;
                        if (count % numberOfProgessSteps == 0)
                        {
                            logger.LogInformation($"          {(int)Math.Ceiling(count * 100.0 / (header.NumberOfResultCases * numberOfNodes))} %");
                        }
                    }
                }
                // Only the filled rows are written, so stale rows left in the cache from the
                // previous chunk do not reach the file.
                WriteDisplacementRecordCache(fileStream, writer, numberOfNodesInBlock);
            }
        }

        private void WriteDisplacementRecordCache(FileStream fileStream, BinaryWriter writer, int numberOfNodesToWrite)
        {
            // The case count comes from the cache's second dimension, which Initialize sized to
            // numberOfResultCases.
            int numberOfResultCasesInCache = displacementEntries.GetLength(1);
            // Node-major order: all cases of node i are written before node i+1, giving the
            // per-node block whose size is dataOffset.
            for (int i = 0; i < numberOfNodesToWrite; i++)
            {
                for (int j = 0; j < numberOfResultCasesInCache; j++)
                {
                    WriteDisplacementRecordEntry(writer, displacementEntries[i, j]);
                }
            }
        }

        private void BuildLoadSum(ISifDataReader reader)
        {
            for (int resultCaseId = 1; resultCaseId <= numberOfResultCases; resultCaseId++)
            {
                List<ISifData> dataList_rsumload = reader.ReadData("RSUMLOAD", new long[] { resultCaseId });
                // A missing load sum only logs a warning; the entry keeps its array default and is
                // still written, so the block keeps one record per case.
                if (dataList_rsumload == null || dataList_rsumload.Count == 0)
                {
                    logger.LogWarning($"        Warning: No load sum data found for case {resultCaseId}. Filling with zeros.");
                    continue;
                }

                double[] data_rsumload = dataList_rsumload[0].Data;
                loadSumsEntries[resultCaseId - 1] = DisplacementRecord.FromDataElement(data_rsumload, StartIndex.StartAfterIvalueAndSet);
            }
        }

        private void BuildReactionForcesData(ISifDataReader reader)
        {
            long[] rcyxyz = new long[2];
            for (int resultCaseId = 1; resultCaseId <= numberOfResultCases; resultCaseId++)
            {
                for (int nodeIndex = 0; nodeIndex < nodesWithReactionForces.Length; nodeIndex++)
                {
                    rcyxyz[0] = resultCaseId;
                    rcyxyz[1] = nodesWithReactionForces[nodeIndex];
                    ISifData data_rvnodrea = reader.ReadData("RVNODREA", rcyxyz)[0];
                    // Relies on caseMetadataEntries, so BuildCaseMetadata must already have run;
                    // that happens in the header phase.
                    Rvnodrea rvnodrea = new((int)caseMetadataEntries[resultCaseId - 1].IsComplex);
                    rvnodrea.Initialize(data_rvnodrea.Data);

                    // Expands the RVNODREA component values into a full 6- or 12-slot array
                    // through the RDNODREA component list.
                    double[] data_reactionForceDisplacement = GetReactionForcesDisplacement(reader, rvnodrea);
                    reactionForcesEntries[nodeIndex, resultCaseId - 1] = DisplacementRecord.FromDataElement(data_reactionForceDisplacement, StartIndex.StartAtZero);
                }
            }
        }

        /// <summary>
        /// Written at the current stream position, which is the start of the freshly created file.
        /// </summary>
        private void WriteHeader(BinaryWriter writer)
        {
            logger.LogInformation($"        Writing Header data...");
            // The magic number is written as raw bytes from BitConverter, which follow the
            // machine's byte order.
            writer.Write(BitConverter.GetBytes(header.MagicNumber));
            writer.Write(header.Version);
            writer.Write(header.NumberOfNodes);
            writer.Write(header.NumberOfResultCases);
            writer.Write(header.NumberOfElements);
            writer.Write(header.NumberOfDofs);
            writer.Write(header.NumberOfReactionForceNodes);
            writer.Write(header.HasComplexResultCases);
            writer.Write(header.DisplacementDataIndexOffset);
            writer.Write(header.ReactionForcesIndexOffset);
            writer.Write(header.CaseMetadataOffset);
            writer.Write(header.DisplacementDataOffset);
            writer.Write(header.LoadSumsOffset);
            writer.Write(header.ReactionForcesOffset);
            // Zero padding after the header fields.
            writer.Write(new byte[400]);
        }

        private void WriteDisplacementDataIndex(FileStream fileStream, BinaryWriter writer)
        {
            logger.LogInformation($"        Writing DisplacementData index...");
            // Each entry is DataId, DataOffset and 16 zero bytes, repeated in node order.
            fileStream.Seek(header.DisplacementDataIndexOffset, SeekOrigin.Begin);
            for (int i = 0; i < header.NumberOfNodes; i++)
            {
                DataIndexEntry dataIndexEntry = displacementDataIndexEntries[i];
                writer.Write(dataIndexEntry.DataId);
                writer.Write(dataIndexEntry.DataOffset);
                writer.Write(new byte[8 * 2]);
            }
        }

        private void WriteReactionForcesIndex(FileStream fileStream, BinaryWriter writer)
        {
            logger.LogInformation($"        Writing ReactionForces index...");
            fileStream.Seek(header.ReactionForcesIndexOffset, SeekOrigin.Begin);
            for (int i = 0; i < header.NumberOfReactionForceNodes; i++)
            {
                DataIndexEntry dataIndexEntry = reactionForcesIndexEntries[i];
                writer.Write(dataIndexEntry.DataId);
                writer.Write(dataIndexEntry.DataOffset);
                // Same entry layout as the displacement index, including the 16 padding bytes.
                writer.Write(new byte[8 * 2]);
            }
        }

        private void WriteCaseMetadata(FileStream fileStream, BinaryWriter writer)
        {
            logger.LogInformation($"        Writing CaseMetadata...");
            fileStream.Seek(header.CaseMetadataOffset, SeekOrigin.Begin);
            for (int i = 0; i < header.NumberOfResultCases; i++)
            {
                var entry = caseMetadataEntries[i];
                writer.Write(entry.WaveFrequency);
                writer.Write(entry.WaveHeading);
                writer.Write(entry.ExternalId);
                writer.Write(entry.IsComplex);
                // Each case entry is followed by 32 zero bytes of padding.
                writer.Write(new byte[8 * 4]);
            }
        }

        private void WriteLoadSums(FileStream fileStream, BinaryWriter writer)
        {
            // One record per case, in case order, with no index of its own; case n sits at
            // LoadSumsOffset + (n - 1) × 48 or 96 bytes.
            fileStream.Seek(header.LoadSumsOffset, SeekOrigin.Begin);
            for (int resultCaseId = 1; resultCaseId <= numberOfResultCases; resultCaseId++)
            {
                DisplacementRecord dataEntry = loadSumsEntries[resultCaseId - 1];
                WriteDisplacementRecordEntry(writer, dataEntry);
            }
        }

        private void WriteReactionForces(FileStream fileStream, BinaryWriter writer)
        {
            fileStream.Seek(header.ReactionForcesOffset, SeekOrigin.Begin);
            // Node-major, like the displacement block, so each reaction node's block lies at the
            // offset BuildReactionForcesIndex assigned.
            for (int i = 0; i < nodesWithReactionForces.Length; i++)
            {
                for (int resultCaseId = 1; resultCaseId <= numberOfResultCases; resultCaseId++)
                {
                    DisplacementRecord dataEntry = reactionForcesEntries[i, resultCaseId - 1];
                    WriteDisplacementRecordEntry(writer, dataEntry);
                }
            }
        }

        private void WriteDisplacementRecordEntry(BinaryWriter writer, DisplacementRecord displacementRecord)
        {
            // The imaginary part is written whenever the file as a whole has complex cases, even
            // for a real case, so every case keeps the same 96-byte size.
            void WriteComponent(double real, double imag)
            {
                writer.Write(real);
                if (hasComplexResultCases)
                {
                    writer.Write(imag);
                }
            }

            WriteComponent(displacementRecord.Tx_Real, displacementRecord.Tx_Imag);
            WriteComponent(displacementRecord.Ty_Real, displacementRecord.Ty_Imag);
            WriteComponent(displacementRecord.Tz_Real, displacementRecord.Tz_Imag);
            WriteComponent(displacementRecord.Rx_Real, displacementRecord.Rx_Imag);
            WriteComponent(displacementRecord.Ry_Real, displacementRecord.Ry_Imag);
            WriteComponent(displacementRecord.Rz_Real, displacementRecord.Rz_Imag);
        }

        private static double GetRdresrefFrequency(Rdresref rdresref)
        {
            // The position of this code in Irefty selects the matching value in Refdat; if the
            // code is absent, the result is 0.
            const int frequencyVarType = 7;
            int index = Array.IndexOf(rdresref.Irefty, frequencyVarType);
            if (index < 0)
            {
                return 0;
            }
            return rdresref.Refdat[index];
        }

        private static double GetRdresrefHeading(Rdresref rdresref)
        {
            const int headingVarType = 5;
            // Same lookup as GetRdresrefFrequency, but for the heading code 5.
            int index = Array.IndexOf(rdresref.Irefty, headingVarType);
            if (index < 0)
            {
                return 0;
            }
            return rdresref.Refdat[index];
        }

        private static int[] GetNodesWithReactionForces(ISifDataReader reader)
        {
            // Reads every RVNODREA record across all cases before any are keyed by case and node.
            reader.SetFirstTimeReadAll("RVNODREA");
            const int maxNumberToRead = int.MaxValue;
            List<ISifData> data_rvnodrea = reader.ReadAll("RVNODREA", maxNumberToRead);
            HashSet<int> nodesWithReactionForces = new();
            foreach (var element in data_rvnodrea)
            {
                // Element 2 of the record's data holds the node id here. The HashSet removes
                // repeats across cases; for example, records for nodes 12, 3 and 12 give [3, 12].
                int nodeId = (int)element.Data[2];
                nodesWithReactionForces.Add(nodeId);
            }
            return nodesWithReactionForces.Order().ToArray();
        }

        private static double[] GetReactionForcesDisplacement(ISifDataReader reader, Rvnodrea rvnodrea)
        {
            // The RDNODREA record referenced by Irrea lists which dof components the RVNODREA
            // values belong to.
            List<ISifData> data_rdnodrea = reader.ReadData("RDNODREA", new long[] { rvnodrea.Irrea });
            Rdnodrea rdnodrea = new();
            rdnodrea.Initialize(data_rdnodrea[0].Data);
            // Icomp holds 1-based dof numbers and is shifted to 0-based slot indices.
            int[] compSet = [.. rdnodrea.Icomp.Select(c => c - 1)];

            bool isComplex = rvnodrea.Icompl == 1;
            // Dofs not listed in Icomp stay 0. For a real case with Icomp [1, 3], slot 0 gets
            // Real[0] and slot 2 gets Real[1].
            double[] dataElement = new double[isComplex ? 12 : 6];
            if (isComplex)
            {
                for (int i = 0; i < compSet.Length; i++)
                {
                    // Complex values are interleaved as real then imaginary per dof, so dof c
                    // occupies slots 2c and 2c + 1.
                    dataElement[2 * compSet[i] + 0] = rvnodrea.Real[i];
                    dataElement[2 * compSet[i] + 1] = rvnodrea.Imag[i];
                }
            }
            else
            {
                for (int i = 0; i < compSet.Length; i++)
                {
                    dataElement[compSet[i]] = rvnodrea.Real[i];
                }
            }
            return dataElement;
        }

        private bool HasComplexResultCases(ISifDataReader reader)
        {
            // Depends on numberOfResultCases already being set, which Initialize does before
            // calling this. The loop stops at the first complex case.
            for (int resultCaseId = 1; resultCaseId <= numberOfResultCases; resultCaseId++)
            {
                ISifData data_rdresref = reader.ReadData("RDRESREF", new long[] { resultCaseId })[0];
                Rdresref rdresref = new(data_rdresref.Data);
                if (rdresref.Icompl == 1)
                {
                    return true;
                }
            }
            return false;
        }

        private void Validate(ISifDataReader reader)
        {
            // Every internal node 1..numberOfNodes must be readable and have all six dofs;
            // otherwise conversion stops with an exception.
            for (int i = 1; i <= numberOfNodes; i++)
            {
                List<ISifData> dataList_gnodes = reader.ReadData("GNODE   ", new long[] { i });
                if (dataList_gnodes == null || dataList_gnodes.Count == 0)
                {
                    throw new Exception($"Could not read node with internal node number {i}");
                }

                // Odof lists active dofs as digits, so 123456 means all six. This is the basis for
                // the header's fixed NumberOfDofs of 6 and the 6-component records.
                const int allSixDofs = 123456;
                int odof = new Gnode(dataList_gnodes[0].Data, false).Odof;
                if (odof != allSixDofs)
                {
                    throw new Exception("Only 6 dof nodes are supported.");
                }
            }
        }
    }
}
