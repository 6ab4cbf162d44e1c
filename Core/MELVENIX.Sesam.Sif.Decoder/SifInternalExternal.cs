using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// Provides bidirectional mappings between internal and external node and element identifiers as
    /// declared in an underlying <see cref="ISifDataReader"/>. Typically constructed once for a model
    /// so downstream processes can quickly translate identifiers without re-reading sources.
    /// </summary>
    public class SifInternalExternal
    {
        /// <summary>
        /// Initializes a new instance by building mapping dictionaries from the supplied <see cref="ISifDataReader"/>.
        /// </summary>
        /// <param name="sifDataReader">Data reader containing external/internal identifier pairs.</param>
        public SifInternalExternal(ISifDataReader sifDataReader)
        {
            // All four maps are built when the object is created, so later changes in the reader
            // are not reflected.
            InternalExternalNodeMap = DecoderExternalHelpers.GetInternalExternalNodeMap(sifDataReader);
            ExternalInternalNodeMap = DecoderExternalHelpers.GetExternalInternalNodeMap(sifDataReader);
            InternalExternalElementMap = DecoderExternalHelpers.GetInternalExternalElementMap(sifDataReader);
            ExternalInternalElementMap = DecoderExternalHelpers.GetExternalInternalElementMap(sifDataReader);
        }

        /// <summary>
        /// Gets a sorted dictionary mapping internal node identifiers to external node identifiers.
        /// </summary>
        /// <remarks>
        /// Keys are internal node IDs (as <see cref="int"/>) and values are corresponding external node IDs.
        /// The dictionary is sorted by key for deterministic enumeration and may be used to translate
        /// FEM results or other data from internal numbering to external model numbering.
        /// </remarks>
        public SortedDictionary<int, int> InternalExternalNodeMap { get; }

        /// <summary>
        /// Gets a sorted dictionary mapping external node identifiers to internal node identifiers.
        /// </summary>
        /// <remarks>
        /// This is the inverse of <see cref="InternalExternalNodeMap"/> and is useful when external
        /// node numbers need to be resolved back to internal numbering for calculations.
        /// </remarks>
        public SortedDictionary<int, int> ExternalInternalNodeMap { get; }

        /// <summary>
        /// Gets a sorted dictionary mapping internal element identifiers to external element identifiers.
        /// </summary>
        /// <remarks>
        /// Used to translate element references from internal numbering back to the external model
        /// numbering for reporting or integration with other systems.
        /// </remarks>
        public SortedDictionary<int, int> InternalExternalElementMap { get; }

        /// <summary>
        /// Gets a sorted dictionary mapping external element identifiers to internal element identifiers.
        /// </summary>
        /// <remarks>
        /// Enables lookup from external element numbers to internal numbering for processing or analysis.
        /// </remarks>
        public SortedDictionary<int, int> ExternalInternalElementMap { get; }
    }
}
