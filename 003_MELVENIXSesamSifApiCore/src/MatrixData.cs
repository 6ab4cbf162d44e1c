namespace MELVENIX.Sesam.SifApi.Core
{
    using System.Linq;

    /// <summary>
    /// Immutable value type; every element is copied out of the array at construction, so later
    /// writes to that array do not reach the struct.
    /// </summary>
    public readonly struct MatrixData
    {
        /// <summary>
        /// Default initialization from flattened array of values (3 x 3)
        /// </summary>
        /// <param name="mat">Flattened values</param>
        /// <param name="numberOfEntries">Number of entries provided in the mat array</param>
        public MatrixData(double[] mat, int numberOfEntries = 9)
        {
            // Stored as given and never checked against mat, so it can differ from the nine values
            // actually read.
            NumberOfEntries = numberOfEntries;
            //(M11,M21,M31) 
            //(M12,M22,M32)
            //(M13,M23,M33)  
            M11 = mat[0];
            // Reads proceed index 0 to 8 in the order the layout comment shows, so mat[k] lands in
            // row k / 3, position k % 3 + 1. A shorter array throws IndexOutOfRangeException, and
            // a null one throws NullReferenceException.
            M21 = mat[1];
            M31 = mat[2];
            M12 = mat[3];
            M22 = mat[4];
            M32 = mat[5];
            M13 = mat[6];
            M23 = mat[7];
            M33 = mat[8];
        }

        /// <summary>
        /// The number of entries in the original matrix
        /// </summary>
        public int NumberOfEntries { get; }

        /// <summary>
        /// First row Element value (1) 
        /// </summary>
        public double M11 { get; }

        /// <summary>
        /// First row Element value (2) 
        /// </summary>
        public double M21 { get; }

        /// <summary>
        /// First row Element value (3) 
        /// </summary>
        public double M31 { get; }

        /// <summary>
        /// Second row Element value (1)
        /// </summary>
        public double M12 { get; }

        /// <summary>
        /// Second row Element value (2)
        /// </summary>
        public double M22 { get; }

        /// <summary>
        /// Second row Element value (3)
        /// </summary>
        public double M32 { get; }

        /// <summary>
        /// Third row Element value (1)
        /// </summary>
        public double M13 { get; }

        /// <summary>
        /// Third row Element value (2)
        /// </summary>
        public double M23 { get; }

        /// <summary>
        /// Third row Element value (3)
        /// </summary>
        public double M33 { get; }
    }
}
