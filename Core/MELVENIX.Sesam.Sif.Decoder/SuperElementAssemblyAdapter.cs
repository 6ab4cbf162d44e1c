/*
 * Serves a super-element assembly's model and result data by choosing, per super-element type
 * (SELTYP), a reader that is either a standalone model file resolved for that type or a section of
 * the root result file selected by a super-element reference (IHREF). SuperElementAssemblyAdapter
 * resolves files, creates readers on first request and caches them under one lock. The top-level
 * reader is seeded into the cache at construction, and later readers are added on demand.
 * SuperElementResultFileAdapter reads one IHREF's section of a result file: CreateModel must
 * succeed before any read. It loads the section through private members of
 * SinModelFileAdministrator set by reflection. Disposing the assembly adapter disposes its cached
 * readers and, only when it owns it, the top-level adapter.
 */
namespace MELVENIX.Sesam.Sif.Decoder
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using MELVENIX.Sesam.SifApi.Core;
    using MELVENIX.Sesam.SifApi.DataTypes;

    /// <summary>
    /// Adapter that wraps the ILNUMEXT SIN library as an <see cref="ISuperElementAssemblyReader"/>.
    /// Open one per top-level SIN file. Lazy-loads sub-element transit files on demand.
    /// </summary>
    public class SuperElementAssemblyAdapter : ISuperElementAssemblyReader
    {
        /// <summary>
        /// Root folder passed to every reader and factory this class creates; readers also use it
        /// for their backing storage.
        /// </summary>
        private readonly string _userFolder;
        private readonly SifModelFileAdapter _topLevelAdapter;
        /// <summary>
        /// When false, Dispose leaves the top-level adapter open for whoever passed it in.
        /// </summary>
        private readonly bool _ownsTopLevelAdapter;
        /// <summary>
        /// Guards all three caches and the lazy build of _presentTypes; every cache read or write
        /// below happens inside this lock.
        /// </summary>
        private readonly object _cacheLock = new object();
        /// <summary>
        /// Model readers keyed by SELTYP, so all instances of one type share a single reader; the
        /// root type maps to the top-level adapter.
        /// </summary>
        private readonly Dictionary<int, ISuperElementDataReader> _readerCache = new Dictionary<int, ISuperElementDataReader>();
        /// <summary>
        /// Result readers keyed by SELTYP; this is the cache Dispose walks when closing result
        /// readers.
        /// </summary>
        private readonly Dictionary<int, ISifDataReader> _resultReaderCache = new Dictionary<int, ISifDataReader>();
        /// <summary>
        /// Result readers keyed by IHREF, so two instances of the same type can read different
        /// sections of one result file.
        /// </summary>
        private readonly Dictionary<int, ISifDataReader> _resultReaderByIhrefCache = new Dictionary<int, ISifDataReader>();
        private volatile bool _disposed;
        /// <summary>
        /// Computed once on first read of PresentSuperElementTypes and then returned unchanged,
        /// even if files appear or vanish later.
        /// </summary>
        private IReadOnlySet<int>? _presentTypes;

        /// <summary>
        /// Initializes a new instance of the <see cref="SuperElementAssemblyAdapter"/> class.
        /// </summary>
        public SuperElementAssemblyAdapter(string userFolder, SifModelFileAdapter topLevelAdapter, ResolvedFileSet resolvedFiles, ResolvedFileSet resolvedResultFiles, bool ownsTopLevelAdapter = true)
        {
            // Each argument is checked before any field depends on it, so a null input fails here
            // instead of on first use.
            _userFolder = userFolder ?? throw new ArgumentNullException(nameof(userFolder));
            _topLevelAdapter = topLevelAdapter ?? throw new ArgumentNullException(nameof(topLevelAdapter));
            // The hierarchy is taken from the top-level adapter, so node lookups by IHREF and the
            // reader map agree on the same model.
            Hierarchy = topLevelAdapter.Hierarchy ?? throw new ArgumentException("Top-level adapter must have a non-null Hierarchy.", nameof(topLevelAdapter));
            ResolvedFiles = resolvedFiles ?? throw new ArgumentNullException(nameof(resolvedFiles));
            ResolvedResultFiles = resolvedResultFiles ?? throw new ArgumentNullException(nameof(resolvedResultFiles));
            // Seeding the cache under the root SELTYP means GetReaderByType for the root never
            // opens a second reader for the top-level file.
            _ownsTopLevelAdapter = ownsTopLevelAdapter;

            // Cache the top-level reader
            _readerCache[resolvedFiles.RootSeltyp] = _topLevelAdapter;
        }

        /// <inheritdoc />
        public ISuperElementHierarchy Hierarchy { get; }

        /// <inheritdoc />
        public ResolvedFileSet ResolvedFiles { get; }

        /// <inheritdoc />
        public ResolvedFileSet ResolvedResultFiles { get; }

        /// <inheritdoc />
        public ISuperElementDataReader TopLevelReader => _topLevelAdapter;

        /// <inheritdoc />
        public IReadOnlyCollection<int> LoadedTypes
        {
            get
            {
                // Copies the keys into an array under the lock, giving callers a snapshot that
                // later loads cannot change while they enumerate.
                lock (_cacheLock)
                {
                    return _readerCache.Keys.ToArray();
                }
            }
        }

        /// <inheritdoc />
        public ISuperElementDataReader GetReader(int ihref)
        {
            // Maps the IHREF to its node and returns the reader shared by every node of that
            // node's type.
            ObjectDisposedException.ThrowIf(_disposed, this);

            // Any failure for an unknown IHREF comes from the hierarchy lookup, before a reader is
            // resolved.
            var node = Hierarchy.GetNode(ihref);
            return GetReaderByType(node.SuperElementType);
        }

        /// <inheritdoc />
        public IReadOnlyList<(int, double, double, double)> GetTransformedNodes(int ihref)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);

            var node = Hierarchy.GetNode(ihref);
            // May open and index a file on first request for this type; later calls reuse the
            // cached reader.
            var reader = GetReaderByType(node.SuperElementType);

            // Coordinates come from the shared per-type reader, so they are the same for every
            // instance of that type; only the composed transform differs per IHREF.
            var gcoords = SuperElementTransform.ReadCoordinates(reader);

            // Applying the composed transform places this instance's local coordinates in the
            // top frame; for a pure translation of (10, 0, 0), a local X of 2 becomes a global X
            // of 12.
            return SuperElementTransform.TransformAllNodes(gcoords, node.ComposedTransformation.T);
        }

        /// <inheritdoc />
        public ISifDataReader GetResultReader(int ihref)
        {
            // Result readers are resolved with this exact IHREF, unlike GetResultReaderByType,
            // which uses the first IHREF found for the type.
            ObjectDisposedException.ThrowIf(_disposed, this);

            lock (_cacheLock)
            {
                // A cache hit returns the same reader instance on every call for this IHREF.
                if (_resultReaderByIhrefCache.TryGetValue(ihref, out var cached))
                {
                    return cached;
                }

                var node = Hierarchy.GetNode(ihref);
                // Tries a result file resolved for the node's type first, then the root result
                // file's embedded section for this IHREF.
                if (!TryResolveResultFile(node.SuperElementType, ihref, out var fileInfo))
                {
                    throw new KeyNotFoundException(
                        $"No resolved result file for SELTYP {node.SuperElementType}. " +
                        $"Check ResolvedResultFiles.MissingFiles for details.");
                }

                // A file can resolve but be absent on disk; this is reported separately from a
                // type with no resolved file at all.
                if (!fileInfo.Exists)
                {
                    throw new FileNotFoundException(
                        $"R-file for SELTYP {node.SuperElementType} not found: {fileInfo.FullName}",
                        fileInfo.FullName);
                }

                // CreateEmbeddedSectionReader disposes the reader and throws if indexing fails, so
                // nothing is cached on failure.
                var adapter = CreateEmbeddedSectionReader(fileInfo, ihref, "result file");
                _resultReaderByIhrefCache[ihref] = adapter;

                // Also cache by type for backward compat with GetResultReaderByType
                if (!_resultReaderCache.ContainsKey(node.SuperElementType))
                {
                    // Only the first reader created for a type is recorded here; later IHREFs of
                    // the same type do not replace it.
                    _resultReaderCache[node.SuperElementType] = adapter;
                }

                return adapter;
            }
        }

        /// <inheritdoc />
        public ISuperElementDataReader GetReaderByType(int seltyp)
        {
            // Locks before resolving so two threads asking for the same type cannot both create
            // and cache a reader.
            ObjectDisposedException.ThrowIf(_disposed, this);

            lock (_cacheLock)
            {
                if (TryGetReaderByTypeUnlocked(seltyp, out var cachedReader))
                {
                    // The helper returns true only with a non-null reader, which makes the
                    // null-forgiving operator hold.
                    return cachedReader!;
                }

                throw new KeyNotFoundException(
                    $"No resolved file for SELTYP {seltyp}. " +
                    $"Check {nameof(ResolvedFiles)}.MissingFiles for details.");
            }
        }

        /// <inheritdoc />
        public IReadOnlySet<int> PresentSuperElementTypes
        {
            get
            {
                // Fast path without the lock once the set is built; the check is repeated inside
                // the lock so only one thread builds it.
                if (_presentTypes is not null)
                {
                    return _presentTypes;
                }

                lock (_cacheLock)
                {
                    if (_presentTypes is not null)
                    {
                        return _presentTypes;
                    }

                    var loadedTypes = new HashSet<int>();
                    // Resolving a type can open and scan the root result file, so this loop may do
                    // file I/O once per distinct type.
                    foreach (var seltyp in Hierarchy.DistinctSuperElementTypes)
                    {
                        var preferredIhref = GetPreferredSuperElementReference(seltyp);
                        // A type counts as present when a model file or an embedded section
                        // resolves, whether or not its reader has been created yet.
                        if (TryResolveModelFile(seltyp, preferredIhref, out _, out _))
                        {
                            loadedTypes.Add(seltyp);
                        }
                    }

                    _presentTypes = loadedTypes;
                    return _presentTypes;
                }
            }
        }

        /// <summary>
        /// Caller must hold _cacheLock. Returns false only when no file resolves; a resolved but
        /// missing file throws, and in both cases nothing is cached, so later calls try again.
        /// </summary>
        private bool TryGetReaderByTypeUnlocked(int seltyp, out ISuperElementDataReader? reader)
        {
            if (_readerCache.TryGetValue(seltyp, out reader))
            {
                return true;
            }

            // The embedded-section fallback needs one IHREF, so the first node of this type in the
            // hierarchy stands for every instance.
            var preferredIhref = GetPreferredSuperElementReference(seltyp);
            if (!TryResolveModelFile(seltyp, preferredIhref, out var fileInfo, out var useEmbeddedResultSection))
            {
                reader = null;
                return false;
            }

            if (!fileInfo.Exists)
            {
                throw new FileNotFoundException(
                    $"T-file for SELTYP {seltyp} not found: {fileInfo.FullName}",
                    fileInfo.FullName);
            }

            ISuperElementDataReader newAdapter;
            // Set only when ResolvedFiles had no entry for the type and the root result file
            // contains a section for the preferred IHREF.
            if (useEmbeddedResultSection)
            {
                newAdapter = CreateEmbeddedSectionReader(fileInfo, preferredIhref, "embedded model section");
            }
            else
            {
                // The factory result is cast to SifModelFileAdapter, so it must produce that
                // concrete type for a standalone model file.
                var adapter = (SifModelFileAdapter)SifDataReaderFactory.Create(
                    _userFolder,
                    fileInfo,
                    processSelectedDataTypes: false);

                // CreateModel indexes the file; any code other than Ok means the reader is
                // unusable, so it is disposed before throwing and never cached.
                var result = adapter.CreateModel();
                if (result != (int)SinFileDiagnostics.Ok)
                {
                    adapter.Dispose();
                    throw new InvalidOperationException(
                        $"CreateModel failed for SELTYP {seltyp} file '{fileInfo.Name}' " +
                        $"with diagnostic code {result}.");
                }

                newAdapter = adapter;
            }

            // Cached only after creation succeeded, so a failed attempt leaves the cache
            // unchanged.
            _readerCache[seltyp] = newAdapter;
            reader = newAdapter;
            return true;
        }

        /// <inheritdoc />
        public ISifDataReader GetResultReaderByType(int seltyp)
        {
            // Shares the per-type cache with GetResultReader, so it may return a reader first
            // created for some other IHREF of this type.
            ObjectDisposedException.ThrowIf(_disposed, this);

            lock (_cacheLock)
            {
                if (_resultReaderCache.TryGetValue(seltyp, out var cached))
                {
                    return cached;
                }

                // Picks the first IHREF of the type in hierarchy order, as the model-reader path
                // does.
                var preferredIhref = GetPreferredSuperElementReference(seltyp);
                if (!TryResolveResultFile(seltyp, preferredIhref, out var fileInfo))
                {
                    throw new KeyNotFoundException(
                        $"No resolved result file for SELTYP {seltyp}. " +
                        $"Check {nameof(ResolvedResultFiles)}.MissingFiles for details.");
                }

                if (!fileInfo.Exists)
                {
                    throw new FileNotFoundException(
                        $"R-file for SELTYP {seltyp} not found: {fileInfo.FullName}",
                        fileInfo.FullName);
                }

                // This reader is stored only by type, not by IHREF.
                var adapter = CreateEmbeddedSectionReader(fileInfo, preferredIhref, "result file");
                _resultReaderCache[seltyp] = adapter;

                return adapter;
            }
        }

        /// <summary>
        /// Returns the IHREF of the first node in AllNodes with this type; if no node has it, 1 is
        /// used, for example a SELTYP absent from the hierarchy resolves against IHREF 1.
        /// </summary>
        private int GetPreferredSuperElementReference(int seltyp)
        {
            return Hierarchy.AllNodes.FirstOrDefault(n => n.SuperElementType == seltyp)?.Ihref ?? 1;
        }

        /// <summary>
        /// A per-type entry in ResolvedResultFiles wins; otherwise the root result file is used if
        /// it holds a section for the IHREF.
        /// </summary>
        private bool TryResolveResultFile(int seltyp, int preferredIhref, out FileInfo fileInfo)
        {
            if (ResolvedResultFiles.Files.TryGetValue(seltyp, out fileInfo))
            {
                return true;
            }

            return TryResolveEmbeddedSectionFile(preferredIhref, out fileInfo);
        }

        /// <summary>
        /// The out flag tells the caller which reader kind to build: false for a per-type model
        /// file, true for a section of the root result file.
        /// </summary>
        private bool TryResolveModelFile(int seltyp, int preferredIhref, out FileInfo fileInfo, out bool useEmbeddedResultSection)
        {
            if (ResolvedFiles.Files.TryGetValue(seltyp, out fileInfo))
            {
                useEmbeddedResultSection = false;
                return true;
            }

            useEmbeddedResultSection = TryResolveEmbeddedSectionFile(preferredIhref, out fileInfo);
            return useEmbeddedResultSection;
        }

        /// <summary>
        /// All three checks must pass: a root result file is resolved, it exists on disk, and its
        /// references include the IHREF. On any failure fileInfo is set to null and false is
        /// returned.
        /// </summary>
        private bool TryResolveEmbeddedSectionFile(int preferredIhref, out FileInfo fileInfo)
        {
            if (!ResolvedResultFiles.Files.TryGetValue(ResolvedResultFiles.RootSeltyp, out fileInfo) ||
                !fileInfo.Exists ||
                !ResultFileContainsSuperElementReference(fileInfo, preferredIhref))
            {
                fileInfo = null!;
                return false;
            }

            return true;
        }

        private bool ResultFileContainsSuperElementReference(FileInfo fileInfo, int preferredIhref)
        {
            // Opens and indexes the whole file only to read its reference list; the stream is
            // closed when the method returns.
            using var input = File.OpenRead(fileInfo.FullName);
            var userDataTypes = UserDataTypesFactory.Create(_userFolder, processSelectedDataTypes: false);
            var administrator = SinSuperElementModelAdministratorFactory.Create(input, userDataTypes);
            // A null reference list counts as not containing the IHREF.
            return administrator.SuperElementReferences?.Contains(preferredIhref) == true;
        }

        /// <summary>
        /// Shared by the result-reader paths and the embedded model path; readerKind only changes
        /// the failure message.
        /// </summary>
        private SuperElementResultFileAdapter CreateEmbeddedSectionReader(
            FileInfo fileInfo,
            int preferredIhref,
            string readerKind)
        {
            var adapter = new SuperElementResultFileAdapter(
                _userFolder,
                fileInfo,
                processSelectedDataTypes: false,
                preferredIhref);

            // Same failure contract as the standalone path: a non-Ok code disposes the new adapter
            // and throws, so callers never receive or cache it.
            var result = adapter.CreateModel();
            if (result != (int)SinFileDiagnostics.Ok)
            {
                adapter.Dispose();
                throw new InvalidOperationException(
                    $"CreateModel failed for {readerKind} '{fileInfo.Name}' and IHREF {preferredIhref} " +
                    $"with diagnostic code {result}.");
            }

            return adapter;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Unlocked check for the common repeated call; the locked check below settles a race
            // between two disposing threads.
            if (_disposed)
            {
                return;
            }

            lock (_cacheLock)
            {
                if (_disposed)
                {
                    return;
                }

                // Set before readers are disposed; the public methods check this flag on entry and
                // throw ObjectDisposedException.
                _disposed = true;

                // Dispose cached sub-element T-file adapters (but not the top-level adapter,
                // which the pipeline manages)
                foreach (var kvp in _readerCache)
                {
                    // Skips the top-level adapter, which sits in this cache under the root SELTYP;
                    // it is handled after the lock by ownership.
                    if (!ReferenceEquals(kvp.Value, _topLevelAdapter))
                    {
                        // Each reader is disposed in its own try so one failure is logged and the
                        // rest still close.
                        try
                        {
                            kvp.Value.Dispose();
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Trace.TraceWarning(
                                "Failed to dispose sub-element T-reader for SELTYP={0}: {1}",
                                kvp.Key, ex.Message);
                        }
                    }
                }

                // Cleared after the loop so the dictionary is not changed while it is enumerated.
                _readerCache.Clear();

                // Dispose cached sub-element R-file adapters
                foreach (var kvp in _resultReaderCache)
                {
                    try
                    {
                        kvp.Value.Dispose();
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.TraceWarning(
                            "Failed to dispose sub-element R-reader for SELTYP={0}: {1}",
                            kvp.Key, ex.Message);
                    }
                }

                _resultReaderCache.Clear();
                // The IHREF cache is cleared without a disposal loop of its own.
                _resultReaderByIhrefCache.Clear();
            }

            // Dispose the top-level adapter if we own it
            if (_ownsTopLevelAdapter)
            {
                // Runs outside the lock; a failure is logged, not rethrown, so Dispose does not
                // throw for reader cleanup failures.
                try
                {
                    _topLevelAdapter.Dispose();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceWarning(
                        "Failed to dispose top-level adapter: {0}", ex.Message);
                }
            }
        }
    }

    /// <summary>
    /// Adapter for a standalone result file that provides a <see cref="ISifDataReader"/> view
    /// for use by modality converters.
    /// </summary>
    internal sealed class SuperElementResultFileAdapter : ISuperElementDataReader, ISifDataReader
    {
        /// <summary>
        /// Path of the result file whose section this adapter reads; opened by CreateModel and held
        /// open until Dispose.
        /// </summary>
        private readonly FileInfo _modelFileInfo;
        private readonly string _backingStorageFolder;
        /// <summary>
        /// The IHREF whose section is loaded; CreateModel fails unless the file lists it.
        /// </summary>
        private readonly int _preferredSuperElementReference;
        private readonly IUserDataTypes _userDataTypes;
        private readonly IBucketIndexAdministrator _bucketIndexAdministration;
        /// <summary>
        /// Created in the constructor but filled only when CreateModel injects the stream, backing
        /// storage and tables through reflection.
        /// </summary>
        private readonly SinModelFileAdministrator _modelFileAdministrator;
        /// <summary>
        /// Names of private SinModelFileAdministrator members; they are looked up once per process
        /// in the static fields below.
        /// </summary>
        private const string SinFileStreamFieldName = "_sinFileStream";
        private const string BackingStorageFieldName = "_backingStorageSin";
        private const string DataGroupTablesFieldName = "_listOfDataGroupTables";
        private const string CreateModelOneSuperElementMethodName = "CreateModelOneSuperElement";
        /// <summary>
        /// Each lookup yields null when the member is not found; CreateModel checks all four before
        /// using any of them.
        /// </summary>
        private static readonly System.Reflection.FieldInfo? SinFileStreamField = typeof(SinModelFileAdministrator).GetField(
            SinFileStreamFieldName,
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        private static readonly System.Reflection.FieldInfo? BackingStorageField = typeof(SinModelFileAdministrator).GetField(
            BackingStorageFieldName,
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        private static readonly System.Reflection.FieldInfo? DataGroupTablesField = typeof(SinModelFileAdministrator).GetField(
            DataGroupTablesFieldName,
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        private static readonly System.Reflection.MethodInfo? CreateModelOneSuperElementMethod = typeof(SinModelFileAdministrator).GetMethod(
            CreateModelOneSuperElementMethodName,
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        /// <summary>
        /// Null until CreateModel runs; Dispose closes it, including after an early return from
        /// CreateModel.
        /// </summary>
        private FileStream? _sinFileStream;

        /// <summary>
        /// Initializes a new instance of the <see cref="SuperElementResultFileAdapter"/> class.
        /// </summary>
        public SuperElementResultFileAdapter(
            string userFolder,
            FileInfo modelFileInfo,
            bool processSelectedDataTypes,
            int preferredSuperElementReference)
        {
            // The null check on the file runs before its name is used in the bucket index name.
            _modelFileInfo = modelFileInfo ?? throw new ArgumentNullException(nameof(modelFileInfo));
            _preferredSuperElementReference = preferredSuperElementReference;
            // Folder whose emptiness Dispose checks before deleting it.
            _backingStorageFolder = System.IO.Path.Combine(
                userFolder ?? throw new ArgumentNullException(nameof(userFolder)),
                "BackingData");
            // The index name joins file name and IHREF, so sections of one file get separate
            // indexes, for example a file model.sin with IHREF 3 gives model.sin_IREF3.
            _bucketIndexAdministration = BucketIndexAdministratorFactory.Create(
                $"{modelFileInfo.Name}_IREF{preferredSuperElementReference}",
                userFolder,
                writeLogInformation: false);

            _userDataTypes = UserDataTypesFactory.Create(userFolder, processSelectedDataTypes);
            // The administrator is bound to the preferred IHREF and the shared bucket index that
            // the read methods query.
            _modelFileAdministrator = new SinModelFileAdministrator(
                userFolder,
                _userDataTypes,
                _bucketIndexAdministration,
                preferredSuperElementReference,
                GlobalConfiguration.MaxNumberOfSetsInBuffer);
        }

        /// <inheritdoc />
        public ISuperElementHierarchy? Hierarchy => null; // Result files don't have hierarchy

        /// <summary>
        /// Creates the in-memory model by indexing all SIN data groups.
        /// Must be called before reading data.
        /// </summary>
        /// <returns>A <see cref="SinFileDiagnostics"/> value.</returns>
        public int CreateModel()
        {
            // The stream is opened before any validation and kept in a field so Dispose can close
            // it on every path.
            _sinFileStream = File.OpenRead(_modelFileInfo.FullName);

            // Extract data group tables via the index administrator, filtering out IDENT
            // which is handled by IDENT.Header() during CreateModelOneSuperElement.
            var indexAdmin = SinSuperElementModelAdministratorFactory.Create(_sinFileStream, _userDataTypes);
            // A file listing no super-element references cannot hold the requested section.
            if (indexAdmin.SuperElementReferences is null ||
                indexAdmin.SuperElementReferences.Count == 0)
            {
                return (int)SinFileDiagnostics.InvalidSinFile;
            }

            // The requested IHREF must be one of the file's references, otherwise no section can
            // be selected.
            if (!indexAdmin.SuperElementReferences.Contains(_preferredSuperElementReference))
            {
                return (int)SinFileDiagnostics.InvalidSinFile;
            }

            var ihrefSelected = _preferredSuperElementReference;
            // Takes the data group tables of only the selected IHREF, keyed by data group name.
            var allDataGroupTables = indexAdmin.GetDataGroupTablesForASuperElement(ihrefSelected);
            if (allDataGroupTables is null || allDataGroupTables.Count == 0)
            {
                return (int)SinFileDiagnostics.InvalidSinFile;
            }

            var filteredTables = new CachedKeyValueSortedDictionary<string, IDataGroupTable>();
            foreach (var kvp in allDataGroupTables)
            {
                // Every table except IDENT is kept; the comparison ignores case, so an ident key
                // is also removed.
                if (!string.Equals(kvp.Key, "IDENT   ".Trim(), System.StringComparison.OrdinalIgnoreCase))
                {
                    filteredTables.Add(kvp.Key, kvp.Value);
                }
            }

            // Reset the stream to the beginning before the admin uses it
            _sinFileStream.Position = 0;

            // All four reflected members must exist before any is used, so the administrator is
            // never left half set up.
            if (SinFileStreamField is null ||
                BackingStorageField is null ||
                DataGroupTablesField is null ||
                CreateModelOneSuperElementMethod is null)
            {
                // Lists every missing member so one exception names all of them.
                var missingMembers = new List<string>(4);
                if (SinFileStreamField is null)
                {
                    missingMembers.Add(SinFileStreamFieldName);
                }

                if (BackingStorageField is null)
                {
                    missingMembers.Add(BackingStorageFieldName);
                }

                if (DataGroupTablesField is null)
                {
                    missingMembers.Add(DataGroupTablesFieldName);
                }

                if (CreateModelOneSuperElementMethod is null)
                {
                    missingMembers.Add(CreateModelOneSuperElementMethodName);
                }

                throw new System.InvalidOperationException(
                    "SuperElementResultFileAdapter: reflection failed — one or more private members of " +
                    "SinModelFileAdministrator could not be resolved. " +
                    "Missing members: " + string.Join(", ", missingMembers) + ". " +
                    "This indicates an internal API change.");
            }

            // Reflection is necessary because CreateModel() reads the IDENT from the
            // stream (by reference), which for embedded result sections has already been
            // consumed. CreateModelOneSuperElement is the internal building block used by
            // all complex CreateModel* methods and accepts the tables as a parameter.
            SinFileStreamField.SetValue(_modelFileAdministrator, _sinFileStream);
            // Backing storage is built over the same stream that was just injected, so both read
            // the rewound file.
            BackingStorageField.SetValue(
                _modelFileAdministrator,
                BackingStorageFactory.CreateSin(_sinFileStream));
            // Injects the IDENT-free table set so the administrator's field matches the tables
            // passed to the method call below.
            DataGroupTablesField.SetValue(
                _modelFileAdministrator,
                filteredTables);

            // The method result is unboxed to int; a null return is reported as InvalidSinFile.
            return (int)(CreateModelOneSuperElementMethod.Invoke(
                _modelFileAdministrator,
                new object[] { filteredTables }) ?? SinFileDiagnostics.InvalidSinFile);
        }

        /// <inheritdoc />
        public long GetCount(string cardName)
        {
            // Unknown card names count as zero rows rather than failing.
            if (!_bucketIndexAdministration.GetTableLookUp(NormalizeCardName(cardName), out var lookUp))
            {
                return 0;
            }

            return lookUp.Count;
        }

        /// <inheritdoc />
        public long[] GetTabDimensions(string cardName)
        {
            if (_bucketIndexAdministration.GetTableLookUp(NormalizeCardName(cardName), out var lookUp))
            {
                // Negative index sizes are clamped to 0, for example FirstIndex 5 and SecndIndex
                // -1 with ByRef give {5, 0}.
                var first = lookUp.FirstIndex > 0 ? lookUp.FirstIndex : 0L;
                var secnd = lookUp.SecndIndex > 0 ? lookUp.SecndIndex : 0L;
                var tirds = lookUp.ThirdIndex > 0 ? lookUp.ThirdIndex : 0L;

                // The index type sets how many dimensions are returned: one for ById, two for
                // ByRef, three for BySR2.
                switch (lookUp.IndexType)
                {
                    case SifIndexType.ById:
                        return new[] { first };

                    case SifIndexType.ByRef:
                        return new[] { first, secnd };

                    case SifIndexType.BySR2:
                        return new[] { first, secnd, tirds };
                }
            }

            // Unknown cards and index types outside the three cases above give an empty array.
            return Array.Empty<long>();
        }

        /// <inheritdoc />
        public bool ReadText(string cardName, long[] id, out string text)
        {
            var normalizedCardName = NormalizeCardName(cardName);
            // Only basic or TD text data types are read as text; any other card returns false with
            // an empty string.
            if (CoreDefinitions.IsSifBasicTextDataType(normalizedCardName)
                || CoreDefinitions.IsSifTdTextDataType(normalizedCardName))
            {
                if (_bucketIndexAdministration.GetTableLookUp(normalizedCardName, out var lookUp))
                {
                    return _modelFileAdministrator.ReadText(normalizedCardName, id, lookUp.IndexType, out text);
                }
            }

            text = string.Empty;
            return false;
        }

        /// <inheritdoc />
        public List<ISifData> ReadText(string cardName, long[] id)
        {
            // Same text-type filter as the out-parameter overload; non-text or unindexed cards
            // give an empty list.
            var normalizedCardName = NormalizeCardName(cardName);
            if (CoreDefinitions.IsSifBasicTextDataType(normalizedCardName)
                || CoreDefinitions.IsSifTdTextDataType(normalizedCardName))
            {
                if (_bucketIndexAdministration.GetTableLookUp(normalizedCardName, out _))
                {
                    return _modelFileAdministrator.ReadText(normalizedCardName, id);
                }
            }

            return new List<ISifData>();
        }

        /// <inheritdoc />
        public void SetFirstTimeReadAll(string cardName)
        {
            var normalizedCardName = NormalizeCardName(cardName);
            // Calls for cards missing from the index do nothing.
            if (_bucketIndexAdministration.GetTableLookUp(normalizedCardName, out _))
            {
                _modelFileAdministrator.SetFirstTimeReadAll(normalizedCardName);
            }
        }

        /// <inheritdoc />
        public List<ISifData> ReadAll(string cardName, long blockSize, out bool noMoreData)
        {
            var normalizedCardName = NormalizeCardName(cardName);
            // Defaults to true so a card missing from the index ends a caller's block loop at
            // once.
            noMoreData = true;
            var result = _bucketIndexAdministration.GetTableLookUp(normalizedCardName, out var lookUp)
                ? _modelFileAdministrator.ReadAll(normalizedCardName, lookUp.IndexType, blockSize, out noMoreData)
                : new List<ISifData>();

            // A null from the administrator becomes an empty list, so callers can add the result
            // without a null check.
            return result ?? new List<ISifData>();
        }

        /// <inheritdoc />
        public List<ISifData> ReadAll(string name, long blockSize = 10000L)
        {
            // Reset first so the block loop below starts reading from the first row of the card.
            SetFirstTimeReadAll(name);
            var result = new List<ISifData>();

            List<ISifData> cc;
            bool noMoreData;

            // Collects block after block until the administrator reports no more data; an unknown
            // card ends after one empty pass.
            do
            {
                cc = ReadAll(name, blockSize, out noMoreData);
                result.AddRange(cc);
            }
            while (!noMoreData);

            return result;
        }

        /// <inheritdoc />
        public List<ISifData> ReadData(string cardName, long[] id)
        {
            var normalizedCardName = NormalizeCardName(cardName);
            if (!_bucketIndexAdministration.GetTableLookUp(normalizedCardName, out var lookUp))
            {
                return new List<ISifData>();
            }

            // The index type from the lookup tells the administrator how to interpret the id
            // array.
            return _modelFileAdministrator.ReadCard(normalizedCardName, id, lookUp.IndexType);
        }

        /// <inheritdoc />
        public double[] ReadExt(string cardName, long[] id)
        {
            var normalizedCardName = NormalizeCardName(cardName);
            if (_bucketIndexAdministration.GetTableLookUp(normalizedCardName, out var lookUpRef))
            {
                var result = _modelFileAdministrator.ReadExt(normalizedCardName, id, lookUpRef.IndexType);
                // A null from the administrator is replaced by an empty array below.
                if (result is not null)
                {
                    return result;
                }
            }

            return Array.Empty<double>();
        }

        /// <inheritdoc />
        public SortedDictionary<string, ITableOfContents<int>> GetToc()
        {
            var dict = new SortedDictionary<string, ITableOfContents<int>>();
            // Copies the lookup table into a new dictionary, so the caller's changes do not reach
            // the index.
            foreach (var kvp in _bucketIndexAdministration.TableLookUp)
            {
                dict.Add(kvp.Key, kvp.Value);
            }

            return dict;
        }

        /// <inheritdoc />
        public void WriteToc(StreamWriter streamWriter)
        {
            foreach (var kvp in GetToc())
            {
                // Writes one line per card as name, colon and row count, for example NODE: 120, in
                // the sorted order of GetToc.
                streamWriter.WriteLine($"{kvp.Key}: {kvp.Value.Count}");
            }
        }

        /// <inheritdoc />
        public List<ISifData> ReadAllBlock(string name, long blocksize)
        {
            var result = ReadAll(name, blocksize, out var noMoreData);
            // When the read reports no more data, the returned rows are dropped and an empty list
            // is returned instead.
            return noMoreData ? new List<ISifData>() : result;
        }

        /// <inheritdoc />
        public List<double[]> ReadAllAsDoubleArrayBlock(string name, long blockSize)
        {
            var result = ReadAll(name, blockSize, out var noMoreData);
            // Copies each item's Data array reference into the result list, with the same
            // no-more-data rule as ReadAllBlock.
            var orig = new List<double[]>(result.Count);
            if (noMoreData)
            {
                return new List<double[]>();
            }

            foreach (var d in result)
            {
                orig.Add(d.Data);
            }

            return orig;
        }

        /// <inheritdoc />
        public void Close() => Dispose();

        /// <summary>
        /// Upper-cases with invariant culture and trims, so " node " and "NODE" find the same
        /// table.
        /// </summary>
        private static string NormalizeCardName(string cardName)
        {
            return cardName.ToUpperInvariant().Trim();
        }

        /// <summary>
        /// Starts true and is cleared by the first Dispose, so later Dispose or Close calls return
        /// at once.
        /// </summary>
        private bool _isNotClosed = true;

        /// <inheritdoc />
        public void Dispose()
        {
            // Locks on the instance so concurrent Dispose calls cannot close the administrator or
            // stream twice.
            lock (this)
            {
                if (!_isNotClosed)
                {
                    return;
                }

                _isNotClosed = false;
                // The administrator is closed before the stream it was given through reflection.
                _modelFileAdministrator?.Close();
                _sinFileStream?.Dispose();

                // The backing folder is deleted only when empty, so files left there by other
                // readers stay in place.
                if (Directory.Exists(_backingStorageFolder) && !Directory.EnumerateFileSystemEntries(_backingStorageFolder).Any())
                {
                    Directory.Delete(_backingStorageFolder);
                }
            }
        }
    }
}
