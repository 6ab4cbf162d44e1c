/*
 * Untyped action interface with a settable directive, used by Commands.Do, plus a covariant
 * read-only typed view.
 */
namespace MELVENIX.Sesam.Core
{
    public interface IExecutionAction
    {
        string Id { get; }
        IExecutionDirective Directive { get; set; }
        ICommandContext CommandContext { get; set; }
    }

    public interface IExecutionAction<out T>
        where T : IExecutionDirective
    {
        string Id { get; }

        T Directive { get; }
    }
}
