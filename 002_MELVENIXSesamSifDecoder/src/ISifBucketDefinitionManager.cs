/*
 * Declares a disposable store of bucket definitions: definitions are added and finalized, and
 * read-only ones are fetched by index or as the first.
 */
using System;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public interface ISifBucketDefinitionManager : IDisposable
{
	void FinalizeBuckets();

	void AddBucket(ISifBucketDefinition bucketDefinition);

	bool TryGetBucket(ISifIndex index, out SifBucketDefinitionReadonly bucketDefinition);

	SifBucketDefinitionReadonly First();
}
