namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// This is the logical definition of a bucket. Each bucket (containing several data sets) has one of these.
    /// </summary>
    public class SifBucketDefinitionReadonly
    {
        /// <summary>
        /// Immutable pair of file offset and entry count for one bucket.
        /// </summary>
        public SifBucketDefinitionReadonly(long startPositionAtFile, int currentNumberOfEntriesInBucket)
        {
            StartPositionAtFile = startPositionAtFile;
            CurrentNumberOfEntriesInBucket = currentNumberOfEntriesInBucket;
        }

        public long StartPositionAtFile { get; }

        public int CurrentNumberOfEntriesInBucket { get; }
    }
}
