namespace MELVENIX.Sesam.Sif.Graph
{
    /// <summary>
    /// Find the number of nonzero elements above the diagonal in each row
    /// and below the diagonal in each column (for a symmetric matrix).
    /// This constructs both the row and column counts.
    /// The structure is represented by a sparse matrix, which must be symmetric.
    /// How equation: ix(neq+1), jx(*) where
    ///  ix = row pointers to a Compressed Sparse Row (CSR) storage
    ///       strict upper triangle and the diagonal.
    ///  jx =  columns pointers to a CSR storage
    /// Return: col[0..neq]: col[i] = the number of nonzero columns
    ///         row[0..neq]: row[i] = the number of nonzero rows
    /// </summary>
    public class FactorCounts
    {
        /// <summary>
        /// Sized numberOfVertices + 1 so that vertex i uses index i.
        /// </summary>
        public int   [] columnCounts;        // number of nonzero elements in the lower column part of the matrix
        public int   [] rowCounts;           // number of nonzero elements in the upper row part of the matrix

        public int NumberOfVertices { get; private set; }
        /// <summary>
        /// A long, since factor sizes can exceed the int range.
        /// </summary>
        public long FactorSize { get; set; }

        public FactorCounts(int numberOfVertices)         
        {
            NumberOfVertices       = numberOfVertices;
            columnCounts  = new int[numberOfVertices + 1];
            rowCounts     = new int[numberOfVertices + 1];
        }
    }
}
