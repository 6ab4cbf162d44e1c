namespace MELVENIX.Sesam.Core.Directives
{
    /// <summary>
    /// Marks a directive that an action of this kind carries.
    /// </summary>
    public interface IAssignable : IExecutionDirective
    {
    }
}
