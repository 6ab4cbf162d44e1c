/*
 * Thrown for JNL syntax errors. It carries the collected errors together with the commands that
 * were still built, so callers can inspect partial results; JnlFile is not set by the constructor.
 */
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Jnl.Parser
{
    public class JnlParserException : Exception
    {
        internal JnlParserException(IEnumerable<JnlParserError> parserErrors, List<IExecutionAction> commands) 
            : base($"One or more syntax errors in JNL.")
        {
            ParserErrors = parserErrors;
            Commands = commands;
        }
        public string JnlFile { get; set; }
        /// <summary>
        /// List of parser errors
        /// </summary>
        public IEnumerable<JnlParserError> ParserErrors { get; }
        
        public IEnumerable<IExecutionAction> Commands { get; }

    }
}
