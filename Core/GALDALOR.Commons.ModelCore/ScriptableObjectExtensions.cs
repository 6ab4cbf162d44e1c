using System;
using System.Linq;
using System.Reflection;
using OBBEBEX.Sigma.ModelCore;

namespace GALDALOR.Commons.ModelCore
{
    public static class ScriptableObjectExtensions
    {
        /// <summary>
        /// Combines the class-level mode with the property's ScriptableAttribute. A class without a
        /// ScriptableModeAttribute is treated as OptOut. A name with no matching property gives
        /// false.
        /// </summary>
        public static bool IsPropertyScriptable(this IScriptableObject instance, string propertyName)
        {
            var scriptableModeAttribute = instance.GetType().GetAttribute<ScriptableModeAttribute>();
            var scriptableMode = scriptableModeAttribute == null ? ScriptableMode.OptOut : scriptableModeAttribute.Mode;

            // Names are compared exactly and case-sensitively. GetRuntimeProperties also includes
            // non-public properties, which is why ReadProperties checks the getter below.
            var instanceProperty = instance.GetType().GetRuntimeProperties().FirstOrDefault(x => x.Name.Equals(propertyName));
            if (instanceProperty == null) return false;

            var scriptableAttribute = instanceProperty.GetCustomAttribute<ScriptableAttribute>();

            switch (scriptableMode)
            {
                case ScriptableMode.OptOut:
                    // In OptOut, a property is scriptable unless its attribute explicitly sets
                    // IsScriptable to false. A property with no attribute counts as scriptable.
                    return !(scriptableAttribute != null && !scriptableAttribute.IsScriptable);
                case ScriptableMode.OptIn:
                    // In OptIn, only a property with an attribute that sets IsScriptable to true
                    // qualifies.
                    return scriptableAttribute != null && scriptableAttribute.IsScriptable;
                case ScriptableMode.ReadProperties:
                    // Public properties, unless marked otherwise.
                    return IsPublic(instanceProperty) && !(scriptableAttribute != null && !scriptableAttribute.IsScriptable);
                // Any other mode value counts every found property as scriptable.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Same rule as IsPropertyScriptable, but using ExportableToScript. In ReadProperties mode
        /// only properties marked scriptable and exportable are written: a script sets those again.
        /// </summary>
        public static bool IsPropertyExportableToScript(this IScriptableObject instance, string propertyName)
        {
            var scriptableModeAttribute = instance.GetType().GetAttribute<ScriptableModeAttribute>();
            var scriptableMode = scriptableModeAttribute == null ? ScriptableMode.OptOut : scriptableModeAttribute.Mode;

            var instanceProperty = instance.GetType().GetRuntimeProperties().FirstOrDefault(x => x.Name.Equals(propertyName));
            if (instanceProperty == null) return false;

            var scriptableAttribute = instanceProperty.GetCustomAttribute<ScriptableAttribute>();

            switch (scriptableMode)
            {
                case ScriptableMode.OptOut:
                    // This mirrors IsPropertyScriptable, but the ExportableToScript flag decides.
                    return !(scriptableAttribute != null && !scriptableAttribute.ExportableToScript);
                case ScriptableMode.OptIn:
                    return scriptableAttribute != null && scriptableAttribute.ExportableToScript;
                case ScriptableMode.ReadProperties:
                    // Unlike IsPropertyScriptable, ReadProperties here does not look at whether
                    // the property is public. It requires an attribute with both flags set.
                    return scriptableAttribute != null && scriptableAttribute.IsScriptable && scriptableAttribute.ExportableToScript;
                default:
                    return true;
            }
        }

        /// <summary>
        /// A property without a getter counts as not public.
        /// </summary>
        private static bool IsPublic(PropertyInfo property) => property.GetMethod?.IsPublic == true;

        private static TAttribute GetAttribute<TAttribute>(this Type type) where TAttribute : Attribute
        {
            var attributes = type.GetTypeInfo().GetCustomAttributes(true).ToList();
            if (attributes.Any())
            {
                // Only an attribute of exactly TAttribute matches, not a subclass of it. Inherited
                // attributes are included because GetCustomAttributes is called with true.
                return attributes.Where(attribute => attribute.GetType() == typeof(TAttribute)).Select(attribute => attribute as TAttribute).FirstOrDefault();
            }

            return null;
        }

        public static string GetScriptTypeName(this IScriptableObject instance)
        {
            var type = instance.GetType();
            // The name written to scripts is the SerializeAsType target's name when the type
            // itself declares that attribute. Otherwise it is the runtime type's own name.
            var attribute = type.GetCustomAttribute<SerializeAsTypeAttribute>(false);
            var scriptType = attribute?.TargetType;
            return scriptType != null ? scriptType.Name : type.Name;
        }
    }
}
