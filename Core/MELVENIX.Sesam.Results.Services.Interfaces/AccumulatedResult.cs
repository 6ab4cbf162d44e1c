/*
 * Extends Result with OrigLcId and OrigLcName, both stored as MetaData entries so that
 * SerializeProperties emits them beside the base fields. Each constructor builds or copies the
 * base record and then writes both keys.
 */
namespace MELVENIX.Sesam.Results.Services.Interfaces
{
  public record AccumulatedResult
        : Result
  {
    public string OrigLcId
    {
      // Returns null when the key is missing or does not hold a string.
      get => GetPropertyFromMetadata(nameof(OrigLcId)) as string;
    }

    public string OrigLcName
    {
      get => GetPropertyFromMetadata(nameof(OrigLcName)) as string;
    }

    public AccumulatedResult(Result baseResultRecord, string origLcId, string origLcName)
            : base(baseResultRecord)
    {
      SyncMetadata(nameof(OrigLcId), origLcId);
      SyncMetadata(nameof(OrigLcName), origLcName);
    }

    public AccumulatedResult(System.Guid resultSetId, string entityId, double value, string origLcId, string origLcName)
            : base(resultSetId, entityId, value) {
      SyncMetadata(nameof(OrigLcId), origLcId);
      SyncMetadata(nameof(OrigLcName), origLcName);
    }
  }
}
