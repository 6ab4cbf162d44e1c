/*
 * Directive contract: a child specification, a link to its parent, and Compose to reach the
 * chain's start.
 */
namespace MELVENIX.Sesam.Core
{
    public interface IExecutionDirective
    {
        IExecutionDirective Specification { get; set; }
        IExecutionDirective PreviousDirective { get; set; }
        IExecutionAction Action { get; }

        IExecutionDirective Compose();
    }
}
