using System;
using System.ComponentModel;
using System.Reflection;

namespace MELVENIX.Sesam.Wind.Helpers.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Falls back to the enum name when there is no Description attribute or the value is not a
        /// named member, for example combined flags.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? value.ToString(); // Return description if present, else default to the enum name
        }
    }
}
