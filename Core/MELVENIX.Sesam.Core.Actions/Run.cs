/*
 * Action carrying an IRunnable directive; the base constructor gives every instance a GUID Id.
 */
namespace MELVENIX.Sesam.Core.Actions
{
    using System.Runtime.Serialization;
    using Directives;

    [DataContract]
    public class Run : ExecutionAction<IRunnable>
    {
        public Run()
        { }

        public Run(IRunnable runnable) : base(runnable)
        { }
    }
}
