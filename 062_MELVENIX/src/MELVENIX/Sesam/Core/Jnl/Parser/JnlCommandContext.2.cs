using Antlr4.Runtime;
using System.Linq;
using System.Runtime.CompilerServices;

namespace MELVENIX.Sesam.Core.Jnl.Parser;

/// <summary>
/// JnlCommandContext.
/// </summary>
/// <seealso cref="MELVENIX.Sesam.Core.ICommandContext" />
internal class JnlCommandContext : ICommandContext
{
    /// <summary>
    /// Creates the specified context.
    /// </summary>
    /// <param name="context">The context.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal JnlCommandContext(ParserRuleContext context)
    {
        // Holds the parse tree node itself, so the line and text are read from it each time they
        // are used.
        this.StatementContext = context;
    }

    /// <summary>
    /// Gets the statement context.
    /// </summary>
    public ParserRuleContext StatementContext { get; }

    /// <summary>
    /// Gets the line number in the JNL file of this command.
    /// </summary>
    public int Line => this.StatementContext.Start.Line;

    /// <summary>
    /// Gets the statement.
    /// </summary>
    public string Statement => this.StatementContext.GetText();

    /// <summary>
    /// Returns an formatted string out of this object.
    /// </summary>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string ToString()
    {
        // FirstOrDefault on a string gives its first character, so this prints only one character,
        // e.g. "Line 12: D...".
        return $"Line {this.Line}: {this.Statement.FirstOrDefault()}...";
    }
}
