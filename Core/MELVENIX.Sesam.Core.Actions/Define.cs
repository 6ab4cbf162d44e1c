/*
 * Action carrying an IDefinable directive; the base constructor gives every instance a fresh GUID
 * Id.
 */
namespace MELVENIX.Sesam.Core.Actions
{
    using System.Runtime.Serialization;
    using Directives;

    [DataContract]
    public class Define : ExecutionAction<IDefinable>
    {
        public Define()
        { }

        public Define(IDefinable directive): base(directive)
        { }
    }
}
