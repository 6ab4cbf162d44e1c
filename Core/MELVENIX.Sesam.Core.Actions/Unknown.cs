/*
 * Action for an IUnknownable directive that also serializes an Action string alongside the base Id
 * and directive.
 */
namespace MELVENIX.Sesam.Core.Actions
{
    using System.Runtime.Serialization;
    using Directives;

    [DataContract]
    public class Unknown : ExecutionAction<IUnknownable>
    {
        public Unknown()
        { }

        public Unknown(IUnknownable directive): base(directive)
        { }

        [DataMember]
        public string Action { get; set; }
    }
}
