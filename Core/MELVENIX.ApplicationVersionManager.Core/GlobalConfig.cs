namespace MELVENIX.ApplicationVersionManager.Core
{
  using System;

  /// <summary>
  /// This is the class wrapping all global configuration options.
  /// </summary>
  public class GlobalConfig
  {
    /// <summary>
    /// This is the current version number for document.
    /// </summary>
    internal const int CurrentMajorVersion = 3;

    /// <summary>
    /// This is the current version number for document.
    /// </summary>
    internal const int CurrentMinorVersion = 0;

    /// <summary>
    /// Initializes a new instance of the <see cref="GlobalConfig"/> class.
    /// </summary>
    internal GlobalConfig()
    {
      // When the config is holding a default empty version file, we should have the
      // latest version number
      this.DocVersion = new Version(CurrentMajorVersion, CurrentMinorVersion);

      // Fallback used when the loaded file is older than 3.0 or lacks the element.
      this.LatestAsDefaultTypeSetting = "V";

      // Assume the settings for the following flags are false to make sure that changing them to
      // app can see.
      this.AutoUpdate = false;
      // Kept false so no deprecated behaviour turns on unless a loaded file sets it.
      this.AutoSetLatestAsDefault = false;
      this.AutoUpdateFromRegistry = false;
    }

    /// <summary>
    /// Gets or sets the document version number.
    /// </summary>
    public Version DocVersion { get; set; }

    /// <summary>
    /// Gets or sets the Latest app as default type setting.
    /// </summary>
    public string LatestAsDefaultTypeSetting { get; set; }

    /// <summary>
    /// Just a placeholder; not in use since 3.0.
    /// </summary>
    [Obsolete("This property is deprecated since 3.0. It always returns false.")]
    public bool AutoUpdateFromRegistry { get; set; }

    /// <summary>
    /// Just a placeholder; not in use since 3.0.
    /// </summary>
    [Obsolete("This property is deprecated since 3.0. It always returns false.")]
    public bool AutoSetLatestAsDefault { get; set; }

    /// <summary>
    /// Just a placeholder for formal definition; not in use.
    /// </summary>
    [Obsolete("This property is deprecated since 2.0")]
    public bool AutoUpdate { get; set; }
  }
}
