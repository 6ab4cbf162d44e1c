/*
 * Reads a property's DependsOnAttribute to test whether it names a given property or names any
 * dependency at all.
 */
using System.Linq;
using System.Reflection;

namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// A class for PropertyInfo extension functions.
    /// </summary>
    public static class PropertyInfoExtensions
    {
        /// <summary>
        /// The IsDependOn.
        /// </summary>
        public static bool IsDependOn(this PropertyInfo propertyInfo, PropertyInfo otherProperty)
        {
            var attribute = propertyInfo.GetCustomAttribute<DependsOnAttribute>();

            // Matches by the other property's Name only, and returns false when the attribute is
            // absent.
            return attribute != null && attribute.Properties.Contains(otherProperty.Name);
        }

        /// <summary>
        /// The HasDependencies.
        /// </summary>
        public static bool HasDependencies(this PropertyInfo propertyInfo)
        {
            var attribute = propertyInfo.GetCustomAttribute<DependsOnAttribute>();
            if (attribute != null)
            {
                // An attribute listing only null or blank names counts as having no dependencies.
                return attribute.Properties.Any(x => !string.IsNullOrWhiteSpace(x));
            }
            return false;
        }
    }
}
