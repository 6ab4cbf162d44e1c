/*
 * Collects the syntax errors an ANTLR parser reports into a list that callers read once parsing
 * ends. Ambiguity reports are overridden with an empty body, so they are dropped. HasErrors turns
 * true after the first syntax error is recorded.
 */
using System.Collections.Generic;
using System.IO;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Dfa;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Sharpen;
using MELVENIX.Sesam.Core.Jnl.Parser;

namespace OBBEBEX.Sesam.Core.Jnl.Parser
{
    /// <summary>
    /// Listener used by jnl parser
    /// </summary>
    public class JnlParserErrorListener : BaseErrorListener
    {
        /// <inheritdoc cref="ParserErrors"/>
        public IEnumerable<JnlParserError> ParserErrors => parserErrors;

        /// <summary>
        /// Nothing here clears the list, so a listener attached to several parses builds up errors
        /// from all of them.
        /// </summary>
        private readonly List<JnlParserError> parserErrors = new List<JnlParserError>();

        /// <inheritdoc cref="HasErrors"/>
        public bool HasErrors => parserErrors.Count > 0;

        /// <inheritdoc cref="BaseErrorListener.SyntaxError(TextWriter, IRecognizer, IToken, int, int, string, RecognitionException)"/>
        public override void SyntaxError(TextWriter output, IRecognizer recognizer, IToken offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
        {
            // Each report becomes one entry holding the message, the offending token, the line and
            // the column. The exception and output writer are not kept.
            parserErrors.Add(new JnlParserError { Message = msg, Token = offendingSymbol, Line = line, Position = charPositionInLine });
        }

        /// <inheritdoc cref="BaseErrorListener.ReportAmbiguity(Parser, DFA, int, int, bool, BitSet, ATNConfigSet)"/>
        public override void ReportAmbiguity(Antlr4.Runtime.Parser recognizer, DFA dfa, int startIndex, int stopIndex, bool exact, BitSet ambigAlts, ATNConfigSet configs)
        {
        }
    }
}
