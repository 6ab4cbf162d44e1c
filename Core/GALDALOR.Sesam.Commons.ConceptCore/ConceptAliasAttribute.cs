using System;
using System.ComponentModel;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Displays a friendly name to be shown for the concept. A name that should be used as a replacement for the
    /// class name. The friendly name is shown in the workspace tree and in property replacements.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class,
        AllowMultiple = false,
        Inherited = false)]

    public class ConceptAliasAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// Inherited is false, so subclasses show their own class name unless they declare an alias
        /// too.
        /// </summary>
        public ConceptAliasAttribute(string conceptAlias) : base(conceptAlias)
        {
        }
    }
}
