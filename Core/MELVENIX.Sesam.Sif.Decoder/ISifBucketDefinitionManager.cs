namespace MELVENIX.Sesam.Sif.Decoder
{
    using System;
    using System.Text;
    using MELVENIX.Sesam.SifApi.Core;

    /// <summary>
    /// Bucket definition manager.
    /// </summary>
    public interface ISifBucketDefinitionManager : IDisposable
    {
        /// <summary>
        /// Adds the last bucket definition, this bucket have no ending.
        /// </summary>
        void FinalizeBuckets();

        /// <summary>
        /// Add sifbucket -- the concreate type SifBucketDefinitionInData and SifBucketDefinitionInMemory.
        /// </summary>
        /// <param name="bucketDefinition">SifBucketDefinition.</param>
        void AddBucket(ISifBucketDefinition sifBucket);

        /// <summary>
        /// Get the right bucket definition.
        /// </summary>
        /// <param name="index">The Sif index.</param>
        /// <param name="bucketDefinition">Defined by the caller.</param>
        /// <returns>True. whem the index is found, false otherwise.</returns>
        bool TryGetBucket(ISifIndex index, out SifBucketDefinitionReadonly bucketDefinition);

        /// <summary>
        /// First bucket.
        /// </summary>
        /// <returns>First bucket defintion -- for writing.</returns>
        SifBucketDefinitionReadonly First();
    }
}
