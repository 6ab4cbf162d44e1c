/*
 * A class-level mode, one per class and inherited by subclasses, that IsPropertyScriptable and
 * IsPropertyExportableToScript read.
 */
using System;

namespace GALDALOR.Commons.ModelCore
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ScriptableModeAttribute : Attribute
    {
        public ScriptableModeAttribute(ScriptableMode mode)
        {
            this.Mode = mode;
        }

        public ScriptableMode Mode { get; private set; }
    }
}
