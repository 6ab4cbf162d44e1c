using System;
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.RecTool.MMF
{
    /// <summary>
    /// Defines the structures and constants for memory-mapped file format.
    /// </summary>
    public static class MemoryMappedFileFormat
    {
        /// <summary>
        /// Format identifier as hex: 0x464D4D44 (D M M F in ASCII, little-endian)
        /// </summary>
        public const long FormatIdentifier = 0x464D4D44;
        /// <summary>
        /// File format version.
        /// </summary>
        public const long FormatVersion = 1;
        /// <summary>
        /// Size of file header
        /// </summary>
        public const long HeaderSize = 512;
        /// <summary>
        /// Size of case metadata entry.
        /// </summary>
        public const long CaseMetadataEntrySize = 64;
        /// <summary>
        /// Size of node index entry.
        /// </summary>
        public const long NodeIndexEntrySize = 32;
        /// <summary>
        /// Size of displacement real record.
        /// </summary>
        public const long DisplacementRealRecordSize = 48;
        /// <summary>
        /// Size of displacement complex record.
        /// </summary>
        public const long DisplacementComplexRecordSize = 96;
        /// <summary>
        /// Number of degrees of freedom per node (Tx, Ty, Tz, Rx, Ry, Rz).
        /// </summary>
        public const long NumberOfDofs = 6;
        /// <summary>
        /// Number of load sum data sets (currently only one supported).
        /// </summary>
        public const long NumberOfLoadSumDataSets = 1;


        /// <summary>
        /// Represents the file header structure containing metadata for the file format.
        /// The header defines the magic number, version, counts of various elements, and offsets to key sections
        /// within the file. It is critical to ensure that the magic number and version match expected values before
        /// accessing any data in the file.
        /// <para>
        /// Offset calculation is standardized (same at runtime and in RecTool) after calculation of counts, in CalculateOffsets method:
        /// 1. Index for displacement data: Index is easy one as range is continous, directly maps 'global node index' (1-based) to offset.
        /// 2. Index for reaction force: 
        ///    2.1. Use 'global node index' as key for sorted dictionary,
        ///    2.2. Nodes are sorted ascending by key, as in model file (also at runtime).
        /// 3. Case metadata: Always stored as array (same as AbstractAndAnalysisCase.CaseIndex).
        /// </para>
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = (int)HeaderSize)]
        public struct FileHeader
        {
            /// <summary>
            /// Magic number for file validation
            /// </summary>
            public long MagicNumber;

            /// <summary>
            /// File format version.
            /// </summary>
            public long Version;

            // Basic counts - initialized at creation
            /// <summary>
            /// Gets the total number of nodes defined.
            /// </summary>
            public long NumberOfNodes;
            /// <summary>
            /// Gets the total number of result cases for analysis.
            /// </summary>
            public long NumberOfResultCases;
            /// <summary>
            /// Gets the total number of elements of a specific type.
            /// </summary>
            public long NumberOfElements;
            /// <summary>
            /// Gets the number of degrees of freedom per node (assumed to be always six).
            /// </summary>
            public long NumberOfDofs;
            /// <summary>
            /// Gets the total number of nodes which will deliver reaction force data.
            /// </summary>
            /// <remarks>
            /// Normally nodes at supports, but can also nodes selected in user input (see model analysis method).
            /// </remarks>
            public long NumberOfReactionForceNodes;
            /// <summary>
            /// Gets a value indicating whether the associated object has cases with
            /// complex results (assumed to be never).
            /// </summary>
            public long HasComplexResultCases;

            // Metadata offsets - calculated when all counts are known
            /// <summary>
            /// Gets the byte offset to the displacement data index.
            /// </summary>
            public long DisplacementDataIndexOffset;
            /// <summary>
            /// Gets the offset, in bytes, to the reaction forces index within the data structure.
            /// </summary>
            public long ReactionForcesIndexOffset;
            /// <summary>
            /// Gets the byte offset to the case-specific metadata within the data structure.
            /// </summary>
            public long CaseMetadataOffset;
            /// <summary>
            /// Gets the byte offset to the start of the displacement data in the underlying data source.
            /// </summary>
            public long DisplacementDataOffset;
            /// <summary>
            /// Gets the offset, in bytes, to the load sum data stored within the associated buffer or file.
            /// </summary>
            public long LoadSumsOffset;
            /// <summary>
            /// Gets the byte offset to the reaction forces data within the data structure.
            /// </summary>
            public long ReactionForcesOffset;

            /// <summary>
            /// Offset calculation is standardized (same at runtime and in RecTool) after calculation of counts, in CalculateOffsets method:
            /// <para>
            /// 1. Index for displacement data: Index is easy one as range is continous, directly maps 'global node index' (1-based) to offset.
            /// 2. Index for reaction force: 
            ///    2.1. Use 'global node index' as key for sorted dictionary,
            ///    2.2. Nodes are sorted ascending by key, as in model file (also at runtime).
            /// 3. Case metadata: Always stored as array (same as AbstractAndAnalysisCase.CaseIndex).
            /// </para>
            /// </summary>
            public void CalculateOffsets()
            {
                // The display index begins right after the fixed 512-byte header. Each section
                // below starts where the one before it ends, so the counts must be set before
                // calling this method.
                DisplacementDataIndexOffset = HeaderSize;

                // Size: NumberOfReactionForceNodes * NodeIndexEntrySize
                ReactionForcesIndexOffset = DisplacementDataIndexOffset + (NumberOfNodes * NodeIndexEntrySize);

                // Size: NumberOfResultCases * CaseMetadataEntrySize
                CaseMetadataOffset = ReactionForcesIndexOffset + (NumberOfReactionForceNodes * NodeIndexEntrySize);

                // Data comes after metadata
                // Size: (NumberOfResultCases * NumberOfNodes * DisplacementRecordSize)
                DisplacementDataOffset = CaseMetadataOffset + (NumberOfResultCases * CaseMetadataEntrySize);

                // The stride for every data section depends on the file-wide complex flag, not on
                // each case's IsComplex.
                long dataRecordSize = HasComplexResultCases == 1 ? DisplacementComplexRecordSize : DisplacementRealRecordSize;

                // Size: NumberOfResultCases * DisplacementRecordSize
                LoadSumsOffset = DisplacementDataOffset + (NumberOfResultCases * NumberOfNodes * dataRecordSize);

                // Size: NumberOfResultCases * NumberOfReactionForceNodes * DisplacementRecordSize
                ReactionForcesOffset = LoadSumsOffset + (NumberOfResultCases * dataRecordSize);
            }

            /// <summary>
            /// Validates the integrity of the header by checking the magic number and version.
            /// </summary>
            /// <remarks>Use this method to ensure that the header conforms to the expected format and
            /// version before proceeding with further operations. This is typically used to prevent processing of
            /// corrupted or incompatible data.</remarks>
            /// <returns>true if the header's magic number and version match the expected values; otherwise, false.</returns>
            public bool ValidateHeader()
            {
                // The version is compared with the literal 1 rather than FormatVersion. Both
                // currently equal 1.
                if (MagicNumber != FormatIdentifier || Version != 1)
                {
                    return false;
                }
                // The reader's per-case sizes are derived from NumberOfDofs, so any value other
                // than 6 is rejected. This keeps reads aligned with FileHeader and
                // DisplacementRecord.
                if (NumberOfDofs != 6)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Represents the displacement results for a node in a structural analysis, including both real and complex
        /// displacement components in each coordinate direction.
        /// </summary>
        /// <remarks>This structure is typically used to store and transfer displacement results in
        /// applications involving finite element analysis or structural engineering. All fields are public to support
        /// interoperability and serialization scenarios.
        /// The amount of values per data element depends on the number of dofs (assumed 6 in parent object), and if
        /// the parent object has complex result cases. Parent objects having "NumberOfDofs" and HasComplexResultCases are
        /// MemoryMappedFileAccessManager, ModelWithCases and AbstarctAndAnalysisCase. The expected length of the array
        /// is 6 * (1 + HasComplexResultCases).
        /// </remarks>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = (int)DisplacementComplexRecordSize)]
        public struct DisplacementRecord
        {
            //Real displacements (always written)
            /// <summary>
            /// Gets the real (x) component of the vector.
            /// </summary>
            public double Tx_Real;
            /// <summary>
            /// Gets the real (y) component of the vector.
            /// </summary>
            public double Ty_Real;
            /// <summary>
            /// Gets the real (z) component of the vector.
            /// </summary>
            public double Tz_Real;
            /// <summary>
            /// Gets the real (X-axis) component of the rotation.
            /// </summary>
            public double Rx_Real;
            /// <summary>
            /// Gets the real component of the rotation in the Y axis direction.
            /// </summary>
            public double Ry_Real;
            /// <summary>
            /// Gets the real (z) rotation component of the object.
            /// </summary>
            public double Rz_Real;

            //Imaginary displacements (only for complex analysis - check HasComplexResults)
            /// <summary>
            /// Gets the imaginary (x) translation component.
            /// </summary>
            public double Tx_Imag;
            /// <summary>
            /// Gets the imaginary (y) translation component.
            /// </summary>
            public double Ty_Imag;
            /// <summary>
            /// Gets the imaginary (z) translation component.
            /// </summary>
            public double Tz_Imag;
            /// <summary>
            /// Gets the imaginary component of the x-axis rotation.
            /// </summary>
            public double Rx_Imag;
            /// <summary>
            /// Gets the imaginary component of the y-axis rotation.
            /// </summary>
            public double Ry_Imag;
            /// <summary>
            /// Gets the imaginary component of the z-axis rotation.
            /// </summary>
            public double Rz_Imag;

            /// <summary>
            /// Constructs a DisplacementRecord from a data element array, where array length
            /// determines whether the record is for real or complex analysis.
            /// </summary>
            /// <returns></returns>
            /// <exception cref="ArgumentException"></exception>
            public static DisplacementRecord FromDataElement(double[] dataElement, int offset = 0)
            {
                // These are the element counts for one real record and one complex record, each
                // with 6 DOFs.
                const int real = 6; // Real-only
                const int complex = 12; // Complex

                // The length checks add the offset, so the array must end exactly after the
                // record. For example, offset 6 requires length 12 for a real record.
                int rxrImagIndex = real + offset;
                int rxImagIndex = complex + offset;
                int index = offset;

                // Array length alone chooses between real and complex. Any other length throws.
                if (dataElement.Length == rxrImagIndex)
                {
                    //NumberOfDofs
                    return new DisplacementRecord
                    {
                        Tx_Real = dataElement[index++],
                        Ty_Real = dataElement[index++],
                        Tz_Real = dataElement[index++],
                        Rx_Real = dataElement[index++],
                        Ry_Real = dataElement[index++],
                        Rz_Real = dataElement[index++]
                    };
                }
                else if (dataElement.Length == rxImagIndex)
                {
                    //NumberOfDofs * 2 (Real, imag)
                    return new DisplacementRecord
                    {
                        Tx_Real = dataElement[index++],
                        Tx_Imag = dataElement[index++],
                        Ty_Real = dataElement[index++],
                        Ty_Imag = dataElement[index++],
                        Tz_Real = dataElement[index++],
                        Tz_Imag = dataElement[index++],
                        Rx_Real = dataElement[index++],
                        Rx_Imag = dataElement[index++],
                        Ry_Real = dataElement[index++],
                        Ry_Imag = dataElement[index++],
                        Rz_Real = dataElement[index++],
                        Rz_Imag = dataElement[index++]
                    };
                }
                else
                {
                    throw new ArgumentException($"Invalid data element length. Expected {rxrImagIndex} or {rxImagIndex}, got {dataElement.Length}.", nameof(dataElement));
                }
            }
        }

        /// <summary>
        /// Represents case metadata for result cases in memory-mapped storage.
        /// Case identification is always (case index) + 1, smaller if caseId input = actual case id + 1.
        /// </summary>
        /// <remarks>Case index is +1 'global index' (in parent model),
        /// which will always be known for every object, and is also run as analysis case.
        /// Metadata has 64 bytes in total.
        /// It's actually: 2 * 8 + 2 * 8, so 32 byte padding.</remarks>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = (int)CaseMetadataEntrySize)]
        public struct CaseMetadataEntry
        {
            /// <summary>
            /// The wave frequency value.
            /// </summary>
            public double WaveFrequency;
            /// <summary>
            /// The wave heading value.
            /// </summary>
            public double WaveHeading;

            /// <summary>
            /// The External Identifier value.
            /// </summary>
            public long ExternalId;
            /// <summary>
            /// The Is Complex value.
            /// </summary>
            public long IsComplex;
        }

        /// <summary>
        /// Represents an index entry mapping a node ID to its corresponding data file offset.
        /// Range of data id's are 1-based.
        /// </summary>
        /// <remarks>This structure is used to store node IDs and their data offsets.
        /// It is 32 bytes in total
        /// (2 * 8 = 16, so 16 byte padding).
        /// </remarks>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = (int)NodeIndexEntrySize)]
        public struct DataIndexEntry
        {
            /// <summary>
            /// Id of data entry.
            /// </summary>
            public long DataId;
            /// <summary>
            /// Gets the offset, in bytes, of the data block associated with this instance.
            /// </summary>
            public long DataOffset;
        }
    }
}
