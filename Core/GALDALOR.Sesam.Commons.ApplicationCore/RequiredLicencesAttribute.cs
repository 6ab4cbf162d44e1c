namespace GALDALOR.Sesam.Commons.ApplicationCore;

/// <summary>
/// Defines required licences for the executing assembly.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly)]
public class RequiredLicencesAttribute : Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RequiredLicencesAttribute"/> class.
    /// </summary>
    /// <param name="silentInitialization">Because of issues with duplicating log messages, silent initialization is used for CLI</param>
    /// <param name="licenceKeys">The licence keys.</param>
    public RequiredLicencesAttribute(bool silentInitialization, params string[] licenceKeys)
    {
        // The params array may be empty but is not null when called as an attribute.
        SilentInitialization = silentInitialization;
        LicenceKeys = licenceKeys;
    }

    [Obsolete("SilentInitialization is possibly no longer needed. It should be evaluated, and then refactored or removed,")]
    public bool SilentInitialization { get; private set; }

    /// <summary>
    /// Gets the licence keys.
    /// </summary>
    /// <value>The licence keys.</value>
    public string[] LicenceKeys { get; private set; }
}
