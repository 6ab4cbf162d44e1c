namespace MELVENIX.Sesam.SifApi.Core
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A read-only view into an assembled super element model.
    /// </summary>
    public interface ISuperElementAssemblyReader : IDisposable
    {
        /// <summary>
        /// The hierarchy lets callers map an ihref to a super element type before they ask for a
        /// reader.
        /// </summary>
        ISuperElementHierarchy Hierarchy { get; }
        ResolvedFileSet ResolvedFiles { get; }
        ResolvedFileSet ResolvedResultFiles { get; }

        /// <summary>
        /// GetReader picks one node by ihref, while GetReaderByType picks by super element type,
        /// which may be shared by several nodes.
        /// </summary>
        ISuperElementDataReader GetReader(int ihref);
        ISuperElementDataReader GetReaderByType(int seltyp);

        /// <summary>The superelement types that have a model file.</summary>
        IReadOnlySet<int> PresentSuperElementTypes { get; }

        /// <summary>Reader for the top-level model.</summary>
        ISuperElementDataReader TopLevelReader { get; }

        /// <summary>
        /// Result readers use the same keys as the model readers.
        /// </summary>
        ISifDataReader GetResultReader(int ihref);
        ISifDataReader GetResultReaderByType(int seltyp);

        /// <summary>
        /// The super element types that have been loaded.
        /// </summary>
        IReadOnlyCollection<int> LoadedTypes { get; }

        /// <summary>
        /// Each tuple holds a node number followed by its x, y and z coordinates after the node's
        /// transformation is applied.
        /// </summary>
        IReadOnlyList<(int, double, double, double)> GetTransformedNodes(int ihref);
    }
}
