// Stand-in for the GOLD parser engine (com.calitha.goldparser), written from the calls of part 153.
// The original engine reads compiled grammar tables; this one reads the grammar's text (a GOLD-style
// BNF, see GrammarReader) and hands the LALR(1) table construction and the parsing to Irony. Each
// reduction becomes a NonterminalToken carrying the grammar's rule number, children first, and is
// handed to OnReduce so that the caller can build its UserObject.
using Irony.Parsing;

namespace com.calitha.goldparser
{
    public delegate void TokenReadHandler(LALRParser parser, TokenReadEventArgs args);
    public delegate void ReduceHandler(LALRParser parser, ReduceEventArgs args);

    public class TokenReadEventArgs : EventArgs
    {
        public TokenReadEventArgs(TerminalToken token) { Token = token; }
        public TerminalToken Token { get; }
    }

    public class ReduceEventArgs : EventArgs
    {
        public ReduceEventArgs(NonterminalToken token) { Token = token; }
        public NonterminalToken Token { get; }
    }

    /// <summary>A syntax or lexical error, with the zero-based place it was found.</summary>
    public class ParseException : Exception
    {
        public ParseException(string message, Location location, NonterminalToken lastReduction) : base(message)
        {
            Location = location;
            LastReduction = lastReduction;
        }

        public Location Location { get; }

        /// <summary>The last reduction made before the error (null if none), built like a parsed tree.</summary>
        public NonterminalToken LastReduction { get; }
    }

    public class LALRParser
    {
        private readonly GrammarReader _grammar;
        private readonly Parser _parser;

        /// <summary>Builds the parse tables from the grammar's text.</summary>
        public LALRParser(string grammarText)
        {
            _grammar = new GrammarReader(grammarText);
            var language = new LanguageData(_grammar.Grammar);
            var fatal = language.Errors.Where(e => e.Level == GrammarErrorLevel.Error).ToList();
            if (fatal.Count > 0)
                throw new InvalidOperationException("Grammar error: " + string.Join("; ", fatal.Select(e => e.Message)));
            _parser = new Parser(language);
        }

        public event TokenReadHandler OnTokenRead;
        public event ReduceHandler OnReduce;

        public IList<Rule> Rules => _grammar.Rules;

        /// <summary>
        /// Parses the source and returns the reduction of the start symbol; OnTokenRead and OnReduce
        /// run for each token, children before their parent. Throws ParseException on a syntax error.
        /// </summary>
        public NonterminalToken Parse(string source)
        {
            lock (_parser)
            {
                _grammar.LastReduced = null;
                var tree = _parser.Parse(source);
                if (tree.HasErrors())
                {
                    var msg = tree.ParserMessages.First(m => m.Level == Irony.ErrorLevel.Error);
                    var last = _grammar.LastReduced == null ? null : (NonterminalToken)Build(_grammar.LastReduced, source);
                    throw new ParseException(msg.Message, ToLocation(msg.Location), last);
                }
                return (NonterminalToken)Build(tree.Root, source);
            }
        }

        private Token Build(ParseTreeNode node, string source)
        {
            if (node.Token != null && node.Term is Terminal)
            {
                var terminal = new TerminalToken(_grammar.SymbolOf(node.Term), node.Token.Text, ToLocation(node.Token.Location));
                OnTokenRead?.Invoke(this, new TokenReadEventArgs(terminal));
                return terminal;
            }
            var children = node.ChildNodes.Select(c => Build(c, source)).ToArray();
            var rule = _grammar.RuleOf((Production)node.Tag);
            var span = node.Span;
            var text = span.Length > 0 ? source.Substring(span.Location.Position, span.Length) : "";
            var location = children.Length > 0 ? children[0].Location : ToLocation(span.Location);
            var reduction = new NonterminalToken(rule, children, location, text);
            OnReduce?.Invoke(this, new ReduceEventArgs(reduction));
            return reduction;
        }

        private static Location ToLocation(SourceLocation l) => new Location(l.Position, l.Line, l.Column);
    }
}
