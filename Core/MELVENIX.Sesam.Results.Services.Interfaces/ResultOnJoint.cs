/*
 * Extends Result with a Joint value stored in MetaData, so SerializeProperties includes it. The
 * copying constructor gives the record its own dictionary before Joint is written.
 */
namespace MELVENIX.Sesam.Results.Services.Interfaces
{
  public record ResultOnJoint
        : Result
  {
    public string Joint
    {
      // Returns null when Joint is missing or not a string.
      get => GetPropertyFromMetadata(nameof(Joint)) as string;
    }

    public ResultOnJoint(Result baseResultRecord, string joint)
            : base(baseResultRecord)
    {
      SyncMetadata(nameof(Joint), joint);
    }

    public ResultOnJoint(System.Guid resultSetId, string entityId, double value, string joint)
            : base(resultSetId, entityId, value)
    {
      SyncMetadata(nameof(Joint), joint);
    }
  }
}
