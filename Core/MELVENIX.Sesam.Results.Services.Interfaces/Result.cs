namespace MELVENIX.Sesam.Results.Services.Interfaces
{

  /// <summary>
  /// A result value for one entity within a result set; subtype-specific fields are stored in
  /// MetaData so they are serialized alongside the core fields.
  /// </summary>
  public record Result(
    System.Guid ResultSetId,
    string EntityId,
    double Value)
  {
    public System.Collections.Generic.Dictionary<string, object> MetaData { get; init; } = new System.Collections.Generic.Dictionary<string, object>();

    /// <summary>
    /// Copies a result, for <c>with</c> (as in Scaled) and for the results made from another one,
    /// giving the copy a metadata dictionary of its own, so that filling it leaves the original as
    /// it was.
    /// </summary>
    protected Result(Result original)
    {
      ResultSetId = original.ResultSetId;
      EntityId = original.EntityId;
      Value = original.Value;
      MetaData = new System.Collections.Generic.Dictionary<string, object>(original.MetaData);
    }

    public Result Scaled(double factor)
          => this with
          {
            Value = this.Value * factor
          };

    /// <summary>
    /// Flattens the core fields and all metadata into one dictionary; a metadata key named
    /// EntityId, ResultSetId or Value makes Add throw.
    /// </summary>
    public System.Collections.Generic.IDictionary<string, object> SerializeProperties()
    {
      var retval = new System.Collections.Generic.Dictionary<string, object>
      {
        { nameof(EntityId), EntityId },
        { nameof(ResultSetId), ResultSetId },
        { nameof(Value), Value },
      };

      foreach (System.Collections.Generic.KeyValuePair<string, object> kvp in MetaData)
      {
        retval.Add(kvp.Key, kvp.Value);
      }

      return retval;
    }

    /// <summary>
    /// Overwrites any existing entry, so repeated calls keep the last value.
    /// </summary>
    protected void SyncMetadata(string propertyName, object propertyValue) => MetaData[propertyName] = propertyValue;

    /// <summary>
    /// Returns null when the key is absent.
    /// </summary>
    protected object GetPropertyFromMetadata(string propertyName) => MetaData.GetValueOrDefault(propertyName);
  }
}
