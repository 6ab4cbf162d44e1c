using Antlr4.Runtime;

namespace MELVENIX.Sesam.Core.Jnl.Parser
{
    public class JnlParserError
    {
        public string Message { get; internal set; }
        public IToken Token { get; internal set; }
        public int Line { get; internal set; }
        public int Position { get; internal set; }

        public override string ToString() => $"Line {Line}, position {Position}: {Message ?? string.Empty}";
    }
}
