/*
 * Provides GetGetMethod and GetSetMethod extensions over PropertyInfo.GetMethod and SetMethod,
 * returning null when the property lacks that accessor.
 */
using System.Reflection;

namespace OBBEBEX.Sigma.Scripting.Core
{
    public static class ReflectionExtensions
    {
        public static MethodInfo GetGetMethod(this PropertyInfo property)
        {
            return property.GetMethod;
        }

        public static MethodInfo GetSetMethod(this PropertyInfo property)
        {
            return property.SetMethod;
        }
    }
}
