namespace MELVENIX.Sesam.Core
{
    using System;
    using Actions;
    using Directives;
    /// <summary>
    /// Static entry points that build actions. Each public method forwards to Do, which creates the
    /// action first and passes it to the caller's function. The function returns a directive chain,
    /// and Do stores the composed directive on the action. The new() constraints let Do construct
    /// the action.
    /// </summary>
    public static class Commands
    {
        public static Define Define<T>(Func<Define, T> definableFunc)
            where T : IDefinable, new()
            => Do(definableFunc);

        public static Set Set<T>(Func<Set, T> settableFunc)
            where T : ISettable, new()
            => Do(settableFunc);

        public static Create Create<T>(Func<Create, T> creatableFunc)
            where T : ICreatable, new()
            => Do(creatableFunc);

        public static Assign Assign<T>(Func<Assign, T> assignableFunc)
            where T : IAssignable, new()
            => Do(assignableFunc);

        public static File File<T>(Func<File, T> fileableFunc)
            where T : IFileable, new()
            => Do(fileableFunc);

        public static Select Select<T>(Func<Select, T> selectableFunc)
            where T : ISelectable, new()
            => Do(selectableFunc);

        public static Run Run<T>(Func<Run, T> runnableFunc)
           where T : IRunnable, new()
           => Do(runnableFunc);

        /// <summary>
        /// Steps up only one PreviousDirective link, unlike ExecutionDirective.Compose, which walks
        /// to the root. The cast throws when that directive is not a T.
        /// </summary>
        public static T Compose<T>(this IExecutionDirective directive) where T : IExecutionDirective, new()
        {
            if (directive.PreviousDirective != null)
            {
                return (T) directive.PreviousDirective;
            }
            else
            {
                return (T) directive;
            }
        }

        private static T1 Do<T1, T2>(Func<T1, T2> doableExpression)
            where T1 : IExecutionAction, new()
            where T2 : IExecutionDirective, new()
        {
            var action = new T1();
            var directive = doableExpression(action);
            // This resolves to the extension Compose above, because T2 is known only as
            // IExecutionDirective. A returned child is therefore replaced by its immediate parent,
            // and the action's Directive setter then casts it to the action's directive type.
            action.Directive = directive.Compose<T2>();
            return action;
        }
    }
}
