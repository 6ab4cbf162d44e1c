using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  /// <summary>
  /// UlsConnectedEntityAndType holds entity id and entity type of the entity being connected.
  /// </summary>
  public readonly struct UlsConnectedEntityAndType
  {
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="entityIdentifier">Entity identifier</param>
    /// <param name="entityType">Entity type.</param>
    public UlsConnectedEntityAndType(int entityIdentifier, EntEntityType entityType)
    {
      // Both values are set once; the struct is readonly, so a copy cannot be changed later.
      EntityIdentifier = entityIdentifier;
      EntityType = entityType;
    }

    /// <summary>
    /// EntityIdentifier gives the entity identifier.
    /// </summary>
    public int EntityIdentifier
    {
      get;
    }

    /// <summary>
    /// EntityType gives the entity type.
    /// </summary>
    public EntEntityType EntityType
    {
      get;
    }
  }
}
