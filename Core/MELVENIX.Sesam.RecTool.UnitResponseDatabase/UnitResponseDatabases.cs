using MELVENIX.Sesam.RecTool.Sif;
using MELVENIX.Sesam.Sif.Ellib.Cpp;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using System.Text.Json;

namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase
{
    /// <summary>
    /// A collection of unit response databases needed to calculate the response to a given environmental condition:
    /// - a unit-wind pressure database (optional)
    /// - a unit-waveload database (optional)
    /// - a unit-motion databases for the 6 rigid body motions (only required if there is a wave database)
    /// </summary>
    public class UnitResponseDatabases: IUnitResponseDatabases
    {
        /// <summary>
        /// Indicates if a static unit response database has been attached.
        /// </summary>
        public bool HasStaticResponse { get; private set; }

        /// <summary>
        /// Indicates if the unit nodal response database has been attached.
        /// </summary>
        public bool HasNodalResponse { get; private set; }
        /// <summary>
        /// Indicates if a unit wave response database has been attached.
        /// </summary>
        public bool HasWaveResponse { get; private set; }
        /// <summary>
        /// Indicates if a unit motion response database has been attached.
        /// </summary>
        public bool HasMotionResponse { get; private set; }
        /// <summary>
        /// The number of unit motion databases attached.
        /// </summary>
        public int NumberOfUnitMotionResponses { get { return databasesMotion.Count; } }
        /// <summary>
        /// If metadata has been attached
        /// </summary>
        public bool HasMetadata { get { return responseDatabaseMetadata != null; } }
        /// <summary>
        /// If indexation information has been created
        /// </summary>
        public bool HasNodalIndexationInformation { get { return precomputeIndexation != null; } }
        /// <summary>
        /// Indicates if wave/motion response has been set and hence any response frequencies exist.
        /// </summary>
        public bool HasResponseFrequencies { get { return responseFrequencies != null; } }

        /// <summary>
        /// Indicates if model data is defined, map of element numbers to nodes, nodes to coordinates etc.
        /// </summary>
        public bool HasModelData { get { return modelData != null; } }

        /// <summary>
        /// The number of nodes present in the model.
        /// </summary>
        public int NumberOfNodes { get; private set; }
        /// <summary>
        /// The number of elements present in the model.
        /// </summary>
        public int NumberOfElements { get; private set; }

        /// <summary>
        /// The number of nodes that can have reaction forces.
        /// This is the total number of nodes in the model minus the nodes with SB556 spring/dashpot elements and free-flooded nodes (closed liquid compartments).
        /// </summary>
        public int NumberOfNodesWithReactionForces { get; private set; }

        /// <summary>
        /// The unit-motion databases. Key is the rigid body dof index (0-5).
        /// </summary>
        readonly ConcurrentDictionary<int, IUnitResponseDatabaseComplex> databasesMotion = new();

        /// <summary>
        /// Fixed at construction. It decides whether SetUnitWaveResponse also supplies the static
        /// database, and whether Dispose skips disposing the static database.
        /// </summary>
        bool useStaticResponseFromUnitWaveDatabase { get; }

        IStaticDatabase staticDatabase;
        IUnitResponseDatabase databaseNodal;
        IUnitResponseDatabaseComplex databaseWave;

        ResponseDatabase? responseDatabaseMetadata = null;
        PrecomputeIndexation? precomputeIndexation = null;

        IModelData? modelData = null;

        ILogger? logger;

        /// <summary>
        /// Frequencies for response database.
        /// </summary>
        double[]? responseFrequencies = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="useStaticResponseFromUnitWaveDatabase"></param>
        public UnitResponseDatabases(bool useStaticResponseFromUnitWaveDatabase)
        {
            HasStaticResponse = false;

            HasNodalResponse = false;
            HasWaveResponse = false;
            HasMotionResponse = false;

            NumberOfElements = 0;
            NumberOfNodes = 0;
            NumberOfNodesWithReactionForces = 0;

            this.useStaticResponseFromUnitWaveDatabase = useStaticResponseFromUnitWaveDatabase;
        }

        /// <summary>
        /// If initialized, i.e. contains any databases.
        /// </summary>
        public bool Initialized => NumberOfNodes != 0 || NumberOfElements != 0;


        /// <summary>
        /// Access the model data, if it exists.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public IModelData GetModelData()
        {
            if (modelData == null)
            {
                throw new InvalidOperationException("The model data is not defined. A model file or database with model data must be attached.");
            }

            return modelData;
        }

        int[]? nodesWithReactionForces = null;

        /// <summary>
        /// Get the nodes defined by internal node number with nodal reaction forces.
        /// Nodes with SB556 elements are excluded.
        /// If several databases are defined, all must have the same nodes with reaction forces.
        /// </summary>
        public int[] GetNodesWithReactionForces()
        {
            if (nodesWithReactionForces == null)
            {
                // This is set by the first nodal, wave or motion database attached, and a static
                // database alone never sets it.
                throw new Exception("Nodes with reaction forces not defined.");
            }
            else
            {
                return nodesWithReactionForces;
            }
        }

        ///<summary>
        /// Get the frequencies defined by database.
        /// </summary>
        public double[] GetResponseFrequencies()
        {
            if (responseFrequencies == null)
            {
                // This is set only by a wave or motion database. A nodal database has no
                // frequencies.
                throw new Exception("No unit-motion or unit-wave database attached.");
            }
            else 
            { 
                return responseFrequencies;
            }            
        }


        /// <summary>
        /// Provide access to indexation information for nodes.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public PrecomputeIndexation GetNodalIndexationInformation()
        {
            if (precomputeIndexation == null)
            {
                throw new InvalidOperationException("The indexation information is not defined.");
            }

            return precomputeIndexation;
        }

        /// <summary>
        /// Provide access to metadata information for the database.
        /// Returns the ResponseDatabase structure containing file information and internal node numbers.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public ResponseDatabase GetMetadata()
        {
            if (responseDatabaseMetadata == null)
            {
                throw new InvalidOperationException("The metadata is not defined.");
            }

            return responseDatabaseMetadata;
        }

        /// <summary>
        /// The static units response database. This has the same number of degrees of freedom per node as the nodal response database but can use 
        /// symmetry to get data for some nodes.
        /// </summary>
        public IStaticDatabase GetStaticResponse()
        {
            if (staticDatabase == null)
            {
                throw new InvalidOperationException("The static database is not defined.");
            }

            return staticDatabase;
        }

        /// <summary>
        /// Set the unit static response database.
        /// </summary>
        /// <param name="staticDatabase"></param>
        /// <param name="allowEvenIfSetToUseStaticResponseFromUnitWaveDatabase"></param>
        public void SetStaticResponse(string staticDatabase, bool allowEvenIfSetToUseStaticResponseFromUnitWaveDatabase)
        {
            // When the wave database provides the static response, a separate static database is
            // refused unless the caller explicitly allows it. If it is allowed, a later
            // SetUnitWaveResponse will still replace it with the wave database.
            if (useStaticResponseFromUnitWaveDatabase && !allowEvenIfSetToUseStaticResponseFromUnitWaveDatabase)
            {
                throw new InvalidOperationException("It is not possible to attach static response from a separate database when static response is included with the diffraction response database.");
            }

            //attach the database with static responses
            this.staticDatabase = UnitResponseDatabaseFactory.CreateStatic(staticDatabase);
            HasStaticResponse = true;

            //attach metadata information
            SetMetadata(staticDatabase);
        }

        /// <summary>
        /// The unit response database with nodal load vectors & associated node motions that replace lumped nodal masses in the eigen property calculation.
        /// </summary>
        public IUnitResponseDatabase GetUnitNodalResponse()
        {
            if (databaseNodal == null)
            {
                throw new InvalidOperationException("The nodal unit response database is not defined.");
            }

            return databaseNodal;
        }

        ///<summary>
        /// Returns unit motion database for the given dof.
        /// </summary>
        public IUnitResponseDatabaseComplex GetUnitMotionResponse(int rigidBodyDofIndex)
        {
            // A missing index and a stored null both produce the same exception.
            if (!databasesMotion.TryGetValue(rigidBodyDofIndex, out var database) || database == null)
            {
                throw new InvalidOperationException($"The radiation unit response database for rigid body index {rigidBodyDofIndex} is not defined.");
            }

            return database;
        }

        /// <summary>
        /// Set the database containing unit nodal responses. This will replace any lumped nodal masses in the eigen property calculation.
        /// </summary>
        /// <param name="nodalUnitResponse">Path to the DBU database</param>
        public void SetUnitNodalResponse(string nodalUnitResponse)
        {
            //attach the database with response vectors
            databaseNodal = UnitResponseDatabaseFactory.CreateReal(nodalUnitResponse);
            HasNodalResponse = true;

            //attach metadata information
            SetMetadata(nodalUnitResponse);
            // Metadata is set before the consistency check. As a result, metadata and indexation
            // remain even if this database is rejected as inconsistent.
            SetDatabaseProporties(databaseNodal);
        }

        /// <summary>
        /// Set the responses from an individual rigid body-motion.
        /// </summary>
        /// <param name="rigidBodyDofIndex"></param>
        /// <param name="radiationDatabase"></param>
        public void AddUnitMotionResponse(int rigidBodyDofIndex, string radiationDatabase)
        {
            //attach the database with motion response
            var database = UnitResponseDatabaseFactory.CreateComplex(radiationDatabase, true);

            //add the database to the correct entry in the collection
            databasesMotion[rigidBodyDofIndex] = database;

            //set common information
            SetResponseFrequencies(database);
            SetMetadata(radiationDatabase);

            SetDatabaseProporties(database);

            HasMotionResponse = true;
        }

        /// <summary>
        /// Set the data source containing unit wave responses.
        /// </summary>
        /// <param name="unitWaveResponse"></param>
        public void SetUnitWaveResponse(string unitWaveResponse)
        {
            bool isForHydrostaticTesting = false;
            // False here, whereas AddUnitMotionResponse passes true for the same factory flag.
            var database = UnitResponseDatabaseFactory.CreateComplex(unitWaveResponse, isForHydrostaticTesting);

            this.databaseWave = database;
            this.HasWaveResponse = true;

            // The wave database then also serves as the static database. This is why Dispose skips
            // disposing the static database in this mode, since it would otherwise dispose the
            // same object twice.
            if (useStaticResponseFromUnitWaveDatabase)
            {
                //attach database itself as static response database 
                staticDatabase = database;
                HasStaticResponse = true;
            }

            //set common information
            SetResponseFrequencies(database);
            SetMetadata(unitWaveResponse);

            SetDatabaseProporties(database);
        }

        /// <summary>
        /// The unit wave response database. The database has four load cases for each direction and a defined number of wave/incident heading directions.
        /// </summary>
        public IUnitResponseDatabaseComplex GetUnitWaveResponse()
        {
            if (databaseWave == null)
            {
                throw new InvalidOperationException("The wave unit response database is not defined.");
            }

            return databaseWave;
        }

        /// <summary>
        /// Set pointer to model database in which model & FEM information is stored.
        /// </summary>
        /// <param name="database"></param>
        public void SetModelData(string database)
        {
            // Only the first model path is used. Later calls are ignored without any error, even
            // if they name a different file.
            if (modelData == null)
            {
                modelData = new ModelData(database);
            }            
        }

        /// <summary>
        /// Dispose all databases.
        /// </summary>
        public void Dispose()
        {
            databaseNodal?.Dispose();

            //if both units waveload and static response refer to the same file, don't dispose twice
            if (!useStaticResponseFromUnitWaveDatabase)
            {
                staticDatabase?.Dispose();
            }

            databaseWave?.Dispose();
            // Each motion database is disposed once, even if the same path was attached under
            // several indices, because every attach creates a separate instance.
            foreach (var database in databasesMotion)
            {
                database.Value?.Dispose();
            }

            // The model data was opened by SetModelData and is owned here, so it is disposed along
            // with the databases.
            modelData?.Dispose();
        }


        /// <summary>
        /// Loads ResponseDatabase.json from the folder that SifHelper.SplitFemPath extracts from
        /// the database path. Only the first attach that finds such a file sets the metadata, and
        /// later files are never read. A missing file is not an error. A file that deserializes to
        /// null throws.
        /// </summary>
        private void SetMetadata(string fileName)
        {
            if (responseDatabaseMetadata == null)
            {
                //extract metadata, release path etc.
                SifHelper.SplitFemPath(fileName, out string folder, out string release, out int commandFileNumber);

                string metadataFileName = Path.Combine(folder, "ResponseDatabase.json");

                if (File.Exists(metadataFileName))
                {
                    string json = File.ReadAllText(metadataFileName);
                    ResponseDatabase? rdbMetadata = JsonSerializer.Deserialize<ResponseDatabase>(json);

                    if (rdbMetadata != null)
                    {
                        responseDatabaseMetadata = rdbMetadata;
                    }
                    else
                    {
                        throw new InvalidOperationException($"The metadata file {metadataFileName} exists but could not be deserialized. Please check validity of the file.");
                    }
                }
            }


            // The indexation is built once, from whichever metadata was loaded first. It is
            // retried on each attach, so it appears as soon as any attached database has metadata
            // beside it.
            if (HasMetadata)
            {
                if (precomputeIndexation == null)
                {
                    precomputeIndexation = new PrecomputeIndexation(GetMetadata().InternalNodeNumbers, GetMetadata().InternalElementNumbers);
                }
            }
        }

        /// <summary>
        /// Makes every attached database agree on one model. The first database fixes the
        /// reaction-force node list, and each later one must match it element by element in the
        /// same order. The node and element counts likewise must agree. A mismatch throws after
        /// that database has already been stored, so the collection then holds the inconsistent
        /// database.
        /// </summary>
        private void SetDatabaseProporties(IUnitResponseDatabaseProperties database)
        {
            // The first database to arrive sets the reference list. Its own check below then
            // compares it with itself and always passes.
            if (nodesWithReactionForces == null)
            {
                nodesWithReactionForces = database.GetNodesInternalWithReactionForces().ToArray();
            }

            int[] nodesCheck = database.GetNodesInternalWithReactionForces().ToArray();
            if (!nodesWithReactionForces.SequenceEqual(nodesCheck))
            {
                throw new Exception("Inconsistent property. Unit response databases have different set of nodes with reaction forces (inconsistent FEM models).");
            }

            // This is recomputed on every attach, but it always equals the length of the list
            // fixed by the first database.
            NumberOfNodesWithReactionForces = nodesWithReactionForces.Length;


            // Zero means that no count has been taken yet. A database that reports zero nodes
            // leaves this unset, so the next database sets the count instead of being checked
            // against it.
            if (NumberOfNodes == 0)
            {
                NumberOfNodes = database.NumberOfNodes;
            }
            else if (NumberOfNodes != database.NumberOfNodes)
            {
                throw new Exception("Inconsistent property. Unit response databases have different number of nodes (inconsistent FEM models).");
            }

            if (NumberOfElements == 0)
            {
                NumberOfElements = database.NumberOfElements;
            }
            else if (NumberOfElements != database.NumberOfElements)
            {
                throw new Exception("Inconsistent property. Unit response databases have different number of elements (inconsistent FEM models).");
            }
        }

        /// <summary>
        /// The first complex database (wave or motion) fixes the frequencies. Later databases are
        /// not compared against them, so a database with other frequencies is accepted silently.
        /// </summary>
        private void SetResponseFrequencies(IUnitResponseDatabaseComplex complexDatabase)
        {
            if (responseFrequencies == null)
            {
                responseFrequencies = complexDatabase.GetFrequenciesHz().ToArray();
            }
        }
    }

    /// <summary>
    /// Contains model information: elements, nodes, coordinates etc
    /// </summary>
    public interface IModelData : IDisposable
    {
        int NumberOfElements { get; }

        int NumberOfNodes { get; }

        /// <summary>
        /// File name of source database from which model data is read.
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// Get the node numbers of an element, identified by internal element number.
        /// </summary>
        /// <param name="internalElementNumber"></param>
        /// <param name="internalNodeNumbers"></param>
        /// <returns></returns>
        bool TryGetNodeNumbers(int internalElementNumber, out int[] internalNodeNumbers);
        /// <summary>
        /// Get the coordinates of nodes for an element, identified by internal element number.
        /// </summary>
        /// <param name="internalElementNumber"></param>
        /// <param name="coordinates"></param>
        /// <returns></returns>
        bool TryGetNodeCoordinates(int internalElementNumber, out (double[], double[], double[]) coordinates);
        /// <summary>
        /// Get the coordinates for a list of nodes specified by node number (internal).
        /// </summary>
        /// <param name="internalNodeNumber"></param>
        /// <returns></returns>
        List<double[]> GetNodeCoordinates(int[] internalNodeNumber);        

        /// <summary>
        /// Get eccentricities for the element nodes.
        /// </summary>
        /// <param name="internalElementNumber"></param>
        /// <param name="eccentricities"></param>
        /// <returns></returns>
        bool TryGetEccentricities(int internalElementNumber, out (double[], double[], double[]) eccentricities);
        /// <summary>
        /// Get beam orientation for a beam element. 
        /// </summary>
        /// <param name="internalElementNumber"></param>
        /// <param name="orientation"></param>
        /// <returns></returns>
        bool TryGetBeamOrientation(int internalElementNumber, out (double[], double[], double[]) orientation);


        /// <summary>
        /// Get the section property for the given element, if it exists.
        /// </summary>
        /// <param name="internalElementNumber"></param>
        /// <param name="section"></param>
        /// <returns></returns>
        bool TryGetSection(int internalElementNumber, out Section section);
        /// <summary>
        /// Get the material for the given element, if it exists.
        /// </summary>
        /// <param name="internalElementNumber"></param>
        /// <param name="material"></param>
        /// <returns></returns>
        bool TryGetMaterial(int internalElementNumber, out Material material);

        /// <summary>
        /// Get all element numbers and types of beam elements
        /// </summary>
        /// <returns></returns>
        IEnumerable<(int, int)> GetBeamElementNumbersInternalAndType();

        /// <summary>
        /// Determine if the element has hinges
        /// </summary>
        /// <param name="internalElementNumber"></param>
        /// <returns></returns>
        bool HasHinges(int internalElementNumber);

        /// <summary>
        /// Get transformation from local to global for a node.
        /// </summary>
        /// <param name="internalNodeNumber"></param>
        /// <param name="transformation"></param>
        /// <returns></returns>
        bool TryGetLocalTransformation(int internalNodeNumber, out double[] transformation);
    }

}
