using System.Collections.Generic;

namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase
{
    /// <summary>
    /// Common read access to unit response results. Node numbers and result case ids are internal
    /// and 1-based. Try methods return false when the data does not exist and fill a
    /// caller-supplied array.
    /// </summary>
    public interface IDataSource
    {
        /// <summary>
        /// Static abstract, so a format can be chosen by file extension before any instance exists.
        /// </summary>
        static abstract bool IsSupportedFileExtension(string fileExtension);
        string FileName { get; }
        PrecomputeDataStorageOrder StorageOrder { get; }

        /// <summary>
        /// Number of doubles per node across all result cases. Where any case is complex, it counts
        /// two doubles per dof for every case.
        /// </summary>
        int NodalDataBlockSize { get; }

        int NumberOfNodes { get; }

        int NumberOfElements { get; }

        int NumberOfDofsPerNode { get; }

        int NumberOfResultCases { get; }
        
        IEnumerable<int> GetNodesInternalWithReactionForces();

        bool TryGetNodalDisplacement(int resultCase, int nodeNumber, double [] displacement);

        bool TryGetNodalReactionForce(int resultCase, int nodeNumber, double[] reaction);

        bool TryGetLoadSum(int resultCase, double[] loadSum);

        bool TryGetNodalDisplacementAllResultCases(int nodeNumber, double[] displacement);

        bool TryGetNodalReactionForceAllResultCases(int nodeNumber, double[] reaction);

        bool TryGetLoadSumAllResultCases(double[] loadSum);

        IEnumerable<ResultCaseMetadata> GetAllResultCaseMetadata();
    }
    
    /// <summary>
    /// Describes the storage order for precomputed data stored by DataSourceMMF and DataSourceSIN. The ResultCaseMajor order stores all
    /// data for all nodes for element result case one, etc, while the NodeOrElementMajor order stores all nodes
    /// for all element result case one. This means that the NodeOrElementMajor storage order is fit for extracting all result cases
    /// for a single node or element quickly, while the ResultCaseMajor order is fit for extracting all nodes or elements for a given result case quickly.
    /// </summary>
    public enum PrecomputeDataStorageOrder
    {
        ResultCaseMajor,
        NodeOrElementMajor
    }

    /// <summary>
    /// WaveDirectionRad may be NaN and Frequency may be -1 when the source gives no value.
    /// </summary>
    public struct ResultCaseMetadata
    {
        public int ResultCaseIdInternal;
        public int ResultCaseIdExternal;
        public double WaveDirectionRad;
        public double Frequency;
        public bool Complex;
    }
}
