using MELVENIX.Sesam.Core;
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Jnl.Parser;

/// <summary>
/// JnlParserException.
/// </summary>
/// <seealso cref="System.Exception" />
public class JnlParserException : Exception
{
    /// <summary>
    /// Gets or sets the jnl file name.
    /// </summary>
    public string JnlFile { get; set; }

    /// <summary>
    /// Returns the ANTLR lexer and parser errors.
    /// </summary>
    public IEnumerable<JnlParserError> ParserErrors { get; }

    /// <summary>
    /// Gets the commands.
    /// </summary>
    public IEnumerable<IExecutionAction> Commands { get; }
}
