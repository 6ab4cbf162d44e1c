namespace MELVENIX.Sesam.Sif.Json;

/// <summary>
/// IJsonValidator
/// </summary>
public interface IJsonValidator
{
  /// <summary>
  /// Validate
  /// </summary>
  /// <param name="jsonDataLocation">e.g. Path.GetDirectoryName(this.GetType().Assembly.Location)</param>
  /// <param name="jsonDataFileName">file name without any extension</param>
  void Validate<T>(string jsonDataLocation, string jsonDataFileName);
}
