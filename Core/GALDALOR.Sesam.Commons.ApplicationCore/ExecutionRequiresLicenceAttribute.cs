namespace GALDALOR.Sesam.Commons.ApplicationCore;

/// <summary>
/// Defines that a class that executes code and requires one ore more licences in order to call the .Execute method.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ExecutionRequiresLicenceAttribute : Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ExecutionRequiresLicenceAttribute"/> class.
    /// </summary>
    /// <param name="licenceKey">A mandatory licence key.</param>
    public ExecutionRequiresLicenceAttribute(string licenceKey)
    {
        // The single-key form always requires all licences, as AllLicencesRequired stays false
        // only by default... it keeps the default false value.
        LicenceKeys = new[] { licenceKey };
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ExecutionRequiresLicenceAttribute"/> class.
    /// </summary>
    /// <param name="licenceKeys">The licence keys.</param>
    /// <param name="allLicencesRequired"><c>true</c> if all licences must be available.</param>
    public ExecutionRequiresLicenceAttribute(string[] licenceKeys, bool allLicencesRequired = true)
    {
        // The array is stored as given, not copied.
        LicenceKeys = licenceKeys;
        AllLicencesRequired = allLicencesRequired;
    }

    /// <summary>
    /// Gets the required licences.
    /// </summary>
    /// <value>The required licences.</value>
    public string[] LicenceKeys { get; }

    /// <summary>
    /// Returns <c>true</c> if all licences must be available when executing the command. Returns <c>false</c> if at least <b>one</b> licence needs to be available.
    /// </summary>
    /// <value><c>true</c> if all licences must be available.</value>
    public bool AllLicencesRequired { get; }
}
