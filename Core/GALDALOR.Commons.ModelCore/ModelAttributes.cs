// Used by the script builders, the JavaScript export and the concepts that carry them.
namespace GALDALOR.Commons.ModelCore
{
    /// <summary>Whether a property is recorded in scripts and written by the script export.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ScriptableAttribute : Attribute
    {
        public ScriptableAttribute(bool isScriptable = true, bool exportableToScript = true, bool preferConfiguration = false, bool emitAlways = false)
        {
            IsScriptable = isScriptable;
            ExportableToScript = exportableToScript;
            PreferConfiguration = preferConfiguration;
            EmitAlways = emitAlways;
        }

        public bool IsScriptable { get; }

        public bool ExportableToScript { get; }

        public bool PreferConfiguration { get; }

        public bool EmitAlways { get; }
    }

    /// <summary>The other properties whose changes this property's value depends on.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DependsOnAttribute : Attribute
    {
        public DependsOnAttribute(params string[] properties)
        {
            Properties = properties;
        }

        public string[] Properties { get; }
    }

    /// <summary>A parameterless method whose call the script export writes after the object's properties.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ExportableMethodAttribute : Attribute
    {
        /// <summary>Whether the call is written for this instance (always, unless a derived attribute decides).</summary>
        public virtual bool IsExportable(object instance, System.Reflection.MethodInfo method) => true;
    }

    /// <summary>The script export clears this collection before adding its items.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AddClearCollectionScriptAttribute : Attribute
    {
    }
}
