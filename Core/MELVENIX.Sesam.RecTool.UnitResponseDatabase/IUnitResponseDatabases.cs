using MELVENIX.Sesam.RecTool.Sif;

namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase
{
    /// <summary>
    /// A collection of unit response databases needed to calculate the response to a given environmental condition.
    /// </summary>
    public interface IUnitResponseDatabases : IDisposable
    {
        /// <summary>
        /// If it contains any databases.
        /// </summary>
        bool Initialized { get; }

        /// <summary>
        /// Indicates if a static unit response database has been attached.
        /// By default is set to true if <see cref="HasWaveResponse"/>.
        /// </summary>
        bool HasStaticResponse { get; }
        /// <summary>
        /// Indicates if the unit nodal response database has been attached.
        /// </summary>
        bool HasNodalResponse { get; }
        /// <summary>
        /// Indicates if a unit wave response database has been attached.
        /// </summary>
        bool HasWaveResponse { get; }
        /// <summary>
        /// Indicates if a unit motion response database has been attached.
        /// </summary>
        bool HasMotionResponse { get; }
        /// <summary>
        /// If metadata has been attached
        /// </summary>
        bool HasMetadata { get; }
        /// <summary>
        /// If indexation information has been created
        /// </summary>
        bool HasNodalIndexationInformation { get; }
        /// <summary>
        /// Indicates if wave/motion response has been set and hence any response frequencies exist.
        /// </summary>
        bool HasResponseFrequencies { get; }
        /// <summary>
        /// Indicates if model data is defined, map of element numbers to nodes, nodes to coordinates etc.
        /// </summary>
        bool HasModelData { get; }

        /// <summary>
        /// The number of nodes present in the model.
        /// </summary>
        int NumberOfNodes { get; }

        /// <summary>
        /// The number of elements present in the model.
        /// </summary>
        int NumberOfElements { get; }


        /// <summary>
        /// The number of nodes that can have reaction forces.
        /// This is the total number of nodes in the model minus the nodes with SB556 spring/dashpot elements and free-flooded nodes (closed liquid compartments).
        /// </summary>
        int NumberOfNodesWithReactionForces { get; }

        /// <summary>
        /// The static units response database. This has the same number of degrees of freedom per node as the nodal response database but can use 
        /// symmetry to get data for some nodes.
        /// </summary>
        IStaticDatabase GetStaticResponse();

        /// <summary>
        /// The unit response database with nodal load vectors & associated node motions that replace lumped nodal masses in the eigen property calculation.
        /// </summary>
        IUnitResponseDatabase GetUnitNodalResponse();

        /// <summary>
        /// Returns unit motion database for the given dof.
        /// </summary>
        IUnitResponseDatabaseComplex GetUnitMotionResponse(int rigidBodyDofIndex);

        /// <summary>
        /// The unit wave response database. The database has four load cases for each direction and a defined number of wave/incident heading directions.
        /// </summary>
        IUnitResponseDatabaseComplex GetUnitWaveResponse();

        /// <summary>
        /// Provide access to indexation information for nodes.
        /// </summary>
        /// <returns></returns>
        PrecomputeIndexation GetNodalIndexationInformation();

        /// <summary>
        /// Provide access to metadata information for the database.
        /// </summary>
        /// <returns></returns>
        ResponseDatabase GetMetadata();

        /// <summary>
        /// Provide access to model data, map of element numbers to nodes, nodes to coordinates etc.
        /// </summary>
        /// <returns></returns>
        IModelData GetModelData();

        /// <summary>
        /// The number of unit motion databases attached
        /// </summary>
        int NumberOfUnitMotionResponses { get; }

        /// <summary>
        /// Set the unit static response database.
        /// </summary>
        /// <param name="staticDatabase"></param>
        /// <param name="allowEvenIfSetToUseStaticResponseFromUnitWaveDatabase"></param>
        void SetStaticResponse(string staticDatabase, bool allowEvenIfSetToUseStaticResponseFromUnitWaveDatabase);

        /// <summary>
        /// Set the database containing unit nodal responses. This will replace any lumped nodal masses in the eigen property calculation.
        /// </summary>
        /// <param name="nodalUnitResponse">Path to the DBU database</param>
        void SetUnitNodalResponse(string nodalUnitResponse);

        /// <summary>
        /// Set the data source containing unit wave responses.
        /// </summary>
        /// <param name="unitWaveResponse"></param>
        void SetUnitWaveResponse(string unitWaveResponse);


        /// <summary>
        /// Set pointer to model database in which model & FEM information is stored.
        /// </summary>
        /// <param name="modelData"></param>
        void SetModelData(string modelData);

        /// <summary>
        /// Set the responses from an individual rigid body-motion.
        /// </summary>
        /// <param name="rigidBodyDofIndex"></param>
        /// <param name="radiationDatabase"></param> 
        void AddUnitMotionResponse(int rigidBodyDofIndex, string radiationDatabase); 

        /// <summary>
        /// Get the frequencies defined by database.
        /// </summary>
        double[] GetResponseFrequencies();

        /// <summary>
        /// Get the nodes defined by internal node number with nodal reaction forces.
        /// Nodes with SB556 elements are excluded.
        /// If several databases are defined, all must have the same nodes with reaction forces.
        /// </summary>
        int[] GetNodesWithReactionForces();
    }
}
