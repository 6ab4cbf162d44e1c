/*
 * Keeps a context's variables in a list guarded by a lock. Reads and existence checks fall back to
 * the outer context when a name is not found here, while writes always go to this context's own
 * list.
 */
namespace Allegro.TaskExecution.Executors;

using System.Collections.Generic;
using System.Linq;
using OBBEBEX.One.TaskExecution;

/// <summary>
/// A plain execution context: a variable table, job data, progress and an abort/suspend check
/// through the job it runs for.
/// </summary>
public class BasicTaskExecutionContext : ExecutionContextBase
{
    private readonly List<IContextVariable> variables = new List<IContextVariable>();

    public BasicTaskExecutionContext()
    {
    }

    /// <summary>
    /// The outer context only serves reads; the indexer never writes through it.
    /// </summary>
    public BasicTaskExecutionContext( IExecutionContext outerContext )
    {
        OuterContext = outerContext;
    }

    public override object this[string varName]
    {
        get
        {
            lock( variables )
            {
                var v = variables.FirstOrDefault( x => x.Name == varName );
                // A local variable shadows an outer one of the same name, even when its value is
                // null.
                return v != null ? v.Value : OuterContext?[varName];
            }
        }
        set
        {
            lock( variables )
            {
                var v = variables.FirstOrDefault( x => x.Name == varName );
                // An unknown name is created here, so the indexer never adds a second variable
                // with the same name.
                if( v == null )
                    variables.Add( new ContextVariable( varName ) { Value = value } );
                else
                    v.Value = value;
            }
        }
    }

    /// <summary>
    /// Returns the list itself, so changes made through it affect lookups here.
    /// </summary>
    public override IList<IContextVariable> Variables => variables;

    public override bool HasVariable( string varName )
    {
        lock( variables )
            return variables.Any( x => x.Name == varName ) || ( OuterContext?.HasVariable( varName ) ?? false );
    }

    public override void Clear()
    {
        // Clears only this context's variables; the outer context keeps its own.
        lock( variables )
            variables.Clear();
    }

    private class ContextVariable : IContextVariable
    {
        public ContextVariable( string name )
        {
            Name = name;
        }

        public string Name { get; }

        public object Value { get; set; }
    }
}
