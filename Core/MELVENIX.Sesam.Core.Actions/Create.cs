/*
 * Action carrying an ICreatable directive; the base constructor gives every instance a fresh GUID
 * Id.
 */
namespace MELVENIX.Sesam.Core.Actions
{
    using System.Runtime.Serialization;
    using Directives;

    [DataContract]
    public class Create : ExecutionAction<ICreatable>
    {
        public Create()
        { }

        public Create(ICreatable directive): base (directive)
        { }
    }
}
