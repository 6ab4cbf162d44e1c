/*
 * Action carrying an IAssignable directive; the base constructor gives every instance a fresh GUID
 * Id.
 */
namespace MELVENIX.Sesam.Core.Actions
{
    using System.Runtime.Serialization;
    using Directives;

    [DataContract]
    public class Assign : ExecutionAction<IAssignable>
    {
        public Assign()
        { }

        public Assign(IAssignable directive): base(directive)
        { }
    }
}
