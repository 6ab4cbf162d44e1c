/*
 * Action carrying an IFileable directive; the base constructor gives every instance a GUID Id.
 */
namespace MELVENIX.Sesam.Core.Actions
{
    using System.Runtime.Serialization;
    using Directives;

    [DataContract]
    public class File : ExecutionAction<IFileable>
    {
        public File()
        { }

        public File(IFileable directive): base(directive)
        { }
    }
}
