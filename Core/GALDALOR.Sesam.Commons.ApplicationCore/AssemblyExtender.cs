using System.Reflection;

namespace GALDALOR.Sesam.Commons.ApplicationCore;

/// <summary>
/// Contains utility methods for retrieving assembly information. Useful for error reporting and documentation.
/// </summary>
public static class AssemblyExtender
{
    /// <summary>
    /// Gets the required licences.
    /// </summary>
    /// <param name="assembly">The assembly.</param>
    /// <returns>A tuple of containing required licences along with an indicator value of whether these licences must all be available in order to execute the command.</returns>
    public static Tuple<string[], bool> GetRequiredLicenceSettings(this Assembly assembly)
    {
        // A null assembly or one without the attribute yields no keys and false.
        if (assembly == null)
        {
            return new Tuple<string[], bool>([], false);
        }

        var attribute = assembly.GetCustomAttribute<RequiredLicencesAttribute>();
        if (attribute == null)
        {
            return new Tuple<string[], bool>([], false);
        }

        // A null key array from the attribute is turned into an empty one.
        return new Tuple<string[], bool>(attribute.LicenceKeys ?? [], attribute.SilentInitialization);
    }
}
