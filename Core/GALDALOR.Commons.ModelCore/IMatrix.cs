namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// Square matrix
    /// </summary>
    public interface IMatrix
    {
        /// <summary>
        /// Returns number or rows in the table
        /// </summary>
        int Rows { get; }

        /// <summary>
        /// Returns number of columns in the table
        /// </summary>
        int Columns { get; }

        /// <summary>
        /// Indexer of value of a given row and column
        /// </summary>
        object this[int i, int j]
        {
            // Rows and Columns give the valid ranges, from zero, for i and j.
            get;
            set;
        }
    }
}
