namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Settings for Geometry calculations
    /// </summary>
    public static class FiniteElementModelSettings
    {
        /// <summary>
        /// Maximum number of buckets
        /// </summary>
        public const int MaxNumberOfBucketsInBuffer = 512;

        /// <summary>
        /// Used to divide quad positions into an index code
        /// </summary>
        public const long IndexCodeDivisor = 15;
    }

}
