/*
 * Wraps the parse-tree context of one statement and captures the exact source text it spans, so
 * each command can report its source line and original statement.
 */
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;

namespace MELVENIX.Sesam.Core.Jnl.Parser
{
    internal class JnlCommandContext : ICommandContext
    {
        private readonly ParserRuleContext statementContext;
        private readonly string statement;

        internal JnlCommandContext(ParserRuleContext context)
        {
            statementContext = context;
            // Takes the text from the input stream, from the first token's start to the last
            // token's stop inclusive, so whitespace between tokens is kept; context.Stop must be
            // non-null.
            statement = context.Start.InputStream.GetText(new Interval(context.Start.StartIndex, context.Stop.StopIndex));
        }

        public ParserRuleContext StatementContext => statementContext;

        public int Line => statementContext.Start.Line;

        public string Statement => statement;

        public override string ToString() => Statement;
    }
}
