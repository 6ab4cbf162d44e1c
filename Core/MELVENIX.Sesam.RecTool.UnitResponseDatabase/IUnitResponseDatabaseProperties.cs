namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase
{
    /// <summary>
    /// Common properties of unit response databases  (nodal, wave, motion)
    /// </summary>
    public interface IUnitResponseDatabaseProperties
    {
        /// <summary>
        /// The number of nodes that can have reaction forces.
        /// </summary>
        int GetNumberOfNodesWithReactionForces();

        /// <summary>
        /// Get nodes numbers internal (pre-processor) of nodes with reaction forces
        /// </summary>
        IEnumerable<int> GetNodesInternalWithReactionForces();

        /// <summary>
        /// The number of nodes present in the model.
        /// </summary>
        int NumberOfNodes { get; }

        /// <summary>
        /// The number of elements present in the model.
        /// </summary>
        int NumberOfElements { get; }

        /// <summary>
        /// The number of load cases.
        /// </summary>
        int GetNumberOfResultCases();
    }
}
