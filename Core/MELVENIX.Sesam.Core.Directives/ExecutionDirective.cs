/*
 * Base for directives chained by a fluent builder. With builds a child specification, links the
 * child back through PreviousDirective and stores it as Specification. Compose follows
 * PreviousDirective links up to the directive that has none.
 */
namespace MELVENIX.Sesam.Core.Directives
{
    using System;

    public abstract class ExecutionDirective<T> : IExecutionDirective
        where T : class, IExecutionDirective
    {
        public IExecutionDirective Specification { get; set; }
        public IExecutionDirective PreviousDirective { get; set; }
        public IExecutionAction Action { get; }

        public IExecutionDirective Compose()
        {
            // The recursion ends at the first directive without a parent; after a.With(x => b),
            // b.Compose() returns a.
            if (PreviousDirective != null)
            {
                return PreviousDirective.Compose();
            }
            return this;
        }

        public ExecutionDirective<TRoot> Compose<TRoot>()
            where TRoot : class, IExecutionDirective
            => Compose() as ExecutionDirective<TRoot>;

        public virtual string GetMoniker()
        {
            return GetType().Name.ToUpper();
        }

        public T With<TChild>(Func<T, TChild> specificationFactory) where TChild : class, IExecutionDirective
        {
            // The factory receives this directive typed as T. Returning this as T lets calls keep
            // chaining on the parent rather than the child.
            var spec = specificationFactory(this as T);
            spec.PreviousDirective = this;
            Specification = spec;
            return this as T;
        }

        public override string ToString() =>
            Specification != null ? $"{GetMoniker()} {Specification.ToString()}" : $"{GetMoniker()}";
    }
}
