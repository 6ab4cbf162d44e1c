/*
 * Shared helpers for plain-text report writers: column widths and padding constants, a first
 * report line with a timestamp and the assembly version, and column headings read from a
 * property's DisplayName attribute, falling back to the property name.
 */
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace MELVENIX.Sesam.Wind.DamageResults.ExportToFile
{
    public abstract class BaseResultsWriter
    {
        /// <summary>
        /// This is 36, the length of a hyphenated GUID string. It is used as the width of the load
        /// case name column.
        /// </summary>
        protected static readonly int NameWidth = Guid.NewGuid().ToString().Length;
        protected const int StandardRowWidth = 20;
        protected const int DamagePartWidth = 30;
        protected const string Blank = " ";

        protected internal static string MetaDataInfo(string reportDescription = "")
        {
            // If reading the assembly version fails for any reason, the same line is returned
            // without the version or the description.
            try
            {
                var version = Assembly.GetExecutingAssembly().GetName().Version;
                return
                    $"Time: {DateTime.Now.ToString(CultureInfo.InvariantCulture)} \t Sesam Wind Manager: VERSION: {version}" +
                    (!string.IsNullOrEmpty(reportDescription) ? "\t " + reportDescription : string.Empty);
            }
            catch (Exception)
            {
                return $"Time: {DateTime.Now.ToString(CultureInfo.InvariantCulture)} \t Sesam Wind Manager";
            }
        }

        protected internal static string GetDisplayName<T>(string propertyName)
        {
            if (propertyName == null)
            {
                return string.Empty;
            }
            var property = typeof(T).GetProperty(propertyName);
            if (property == null)
            {
                // A literal label that is not a property name comes back unchanged, so callers can
                // pass plain heading text.
                return propertyName;
            }
            var displayNameAttribute = property
                .GetCustomAttribute<DisplayNameAttribute>();
            return displayNameAttribute?.DisplayName ?? propertyName;
        }

    }
}
