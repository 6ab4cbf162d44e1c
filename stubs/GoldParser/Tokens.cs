// Stand-in for the GOLD parser engine's token tree (com.calitha.goldparser), written from the calls of
// part 153: a reduction is a NonterminalToken holding its Rule and child Tokens, each token carrying the
// UserObject that the reduction handler built for it.
namespace com.calitha.goldparser
{
    /// <summary>Start of a token in the source text (zero-based line, column and character position).</summary>
    public class Location
    {
        public Location(int position, int lineNr, int columnNr)
        {
            Position = position;
            LineNr = lineNr;
            ColumnNr = columnNr;
        }

        public int Position { get; }
        public int LineNr { get; }
        public int ColumnNr { get; }
    }

    /// <summary>A terminal or nonterminal of the grammar.</summary>
    public class Symbol
    {
        public Symbol(int id, string name, bool isTerminal)
        {
            Id = id;
            Name = name;
            IsTerminal = isTerminal;
        }

        public int Id { get; }
        public string Name { get; }
        public bool IsTerminal { get; }

        public override string ToString() => IsTerminal ? Name : "<" + Name + ">";
    }

    /// <summary>One production of the grammar; Id is its number in the grammar.</summary>
    public class Rule
    {
        public Rule(int id, Symbol lhs, Symbol[] rhs)
        {
            Id = id;
            Lhs = lhs;
            Rhs = rhs;
        }

        public int Id { get; }
        public Symbol Lhs { get; }
        public Symbol[] Rhs { get; }

        public override string ToString() => Lhs + " ::= " + string.Join(" ", (IEnumerable<Symbol>)Rhs);
    }

    public abstract class Token
    {
        /// <summary>The object the parser's user built for this token.</summary>
        public object UserObject { get; set; }

        public abstract Location Location { get; }

        /// <summary>The source text this token spans.</summary>
        public abstract string Text { get; }
    }

    public class TerminalToken : Token
    {
        private readonly Location _location;
        private readonly string _text;

        public TerminalToken(Symbol symbol, string text, Location location)
        {
            Symbol = symbol;
            _text = text;
            _location = location;
        }

        public Symbol Symbol { get; }
        public override Location Location => _location;
        public override string Text => _text;
        public override string ToString() => _text;
    }

    public class NonterminalToken : Token
    {
        private readonly Location _location;
        private readonly string _text;

        public NonterminalToken(Rule rule, Token[] tokens, Location location, string text)
        {
            Rule = rule;
            Tokens = tokens;
            _location = location;
            _text = text;
        }

        public Rule Rule { get; }
        public Symbol Symbol => Rule.Lhs;
        public Token[] Tokens { get; }
        public override Location Location => _location;
        public override string Text => _text;
        public override string ToString() => Rule.ToString();
    }
}
