/*
 * Action carrying an ISelectable directive; the base constructor gives every instance a fresh GUID
 * Id.
 */
namespace MELVENIX.Sesam.Core.Actions
{
    using System.Runtime.Serialization;
    using Directives;

    [DataContract]
    public class Select : ExecutionAction<ISelectable>
    {
        public Select()
        { }

        public Select(ISelectable directive) : base(directive)
        { }
    }
}
