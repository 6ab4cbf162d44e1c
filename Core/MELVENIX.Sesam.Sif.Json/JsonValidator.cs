/*
 * Passes validation of a named JSON file against the schema of T to the static ValidatorJson, so
 * callers can depend on the interface.
 */
namespace MELVENIX.Sesam.Sif.Json;

/// <summary>
/// JsonValidator
/// </summary>
public sealed class JsonValidator : IJsonValidator
{
  /// <summary>
  /// Validate
  /// </summary>
  public void Validate<T>(string jsonDataLocation, string jsonDataFileName)
  {
    ValidatorJson.Validate<T>(jsonDataLocation,jsonDataFileName);
  }
}
