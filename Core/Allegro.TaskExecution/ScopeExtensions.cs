namespace Allegro.TaskExecution;

using System.Collections.Generic;
using System.Linq;
using OBBEBEX.One.TaskExecution.ExecutionModel;

/// <summary>
/// Scope helpers the composite tasks build their sub-task scopes with. A null parent scope gives a
/// new root scope.
/// </summary>
public static class ScopeExtensions
{
    public static IScope CreateSubtaskScope( this IScope scope )
    {
        return CreateSubScope( scope, null );
    }

    public static Scope CreateSubScope( this IScope scope, object context )
    {
        return scope == null ? new Scope( null, context ) : (Scope)scope.NestScope( null, context );
    }

    /// <summary>
    /// Sets the context the tasks run with in this scope.
    /// </summary>
    public static void AddContext( this IScope scope, object context )
    {
        ( (Scope)scope ).SetContext( context );
    }

    /// <summary>
    /// Runs the task in the scope, with the scope's context.
    /// </summary>
    public static void Execute( this IExecutableTask task, IScope scope )
    {
        task.Execute( scope, scope?.Context );
    }

    /// <summary>
    /// Runs the task with the context and no scope.
    /// </summary>
    public static void Execute( this IExecutableTask task, object context )
    {
        task.Execute( null, context );
    }

    public static bool IsNullOrEmpty<T>( this IEnumerable<T> items )
    {
        return items == null || !items.Any();
    }
}
