using Antlr4.Runtime;
using System.Runtime.CompilerServices;

namespace MELVENIX.Sesam.Core.Jnl.Parser;

/// <summary>
/// JnlParserError.
/// </summary>
public class JnlParserError
{
    /// <summary>
    /// Gets the message.
    /// </summary>
    public string Message { get; internal set; }

    /// <summary>
    /// Gets the token.
    /// </summary>
    public IToken Token { get; internal set; }

    /// <summary>
    /// Gets the line.
    /// </summary>
    public int Line { get; internal set; }

    /// <summary>
    /// Gets the position.
    /// </summary>
    public int Position { get; internal set; }

    /// <summary>
    /// Returns a <see cref="string"/> that represents this instance.
    /// </summary>
    /// <returns>
    /// A <see cref="string"/> that represents this instance.
    /// </returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string ToString()
    {
        // Formats as "Line 3, position 14: message".
        return $"Line {this.Line}, position {this.Position}: {this.Message}";
    }
}
