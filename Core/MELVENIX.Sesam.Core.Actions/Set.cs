/*
 * Action carrying an ISettable directive; the base constructor gives every instance a fresh GUID
 * Id.
 */
namespace MELVENIX.Sesam.Core.Actions
{
    using System.Runtime.Serialization;
    using Directives;

    [DataContract]
    public class Set : ExecutionAction<ISettable>
    {
        public Set()
        { }

        public Set(ISettable settableDirective) : base(settableDirective)
        { }
    }
}
