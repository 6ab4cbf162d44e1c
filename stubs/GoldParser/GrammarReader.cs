// Stand-in for the GOLD parser engine's grammar tables (com.calitha.goldparser), written for part 153.
// Reads a grammar in GOLD's BNF text form and turns it into an Irony grammar, numbering the rules as
// GOLD does: in the order they are written, one number per alternative.
//   ! comment                         "Start Symbol" = <Program>
//   Comment Line = '//'               Comment Start = '/*'   Comment End = '*/'
//   Name = /regex/                    a named terminal (a .NET regex in place of GOLD's character sets)
//   <A> ::= word 'x' Name <B> | ...   bare words and quoted text are literal terminals
//   @63                               the next rule gets number 63 (keeps fixed numbers where rules are left out)
using System.Text.RegularExpressions;
using Irony.Parsing;

namespace com.calitha.goldparser
{
    internal class GrammarReader
    {
        private readonly Grammar _grammar = new Grammar(true);
        private readonly Dictionary<string, NonTerminal> _nonterminals = new Dictionary<string, NonTerminal>();
        private readonly Dictionary<string, Terminal> _named = new Dictionary<string, Terminal>();
        private readonly Dictionary<BnfTerm, Symbol> _symbols = new Dictionary<BnfTerm, Symbol>();
        private readonly Dictionary<(NonTerminal, string), Rule> _rules = new Dictionary<(NonTerminal, string), Rule>();
        private readonly List<Rule> _ruleList = new List<Rule>();
        private readonly List<string> _words = new List<string>();

        private static readonly Regex Item = new Regex(@"\G\s*(<[^>]+>|'[^']*'|""[^""]*""|/(?:\\.|[^/\\])*/|::=|\||=|@\d+|[^\s'<|=]+)");

        public GrammarReader(string text)
        {
            string startSymbol = null, commentLine = null, commentStart = null, commentEnd = null;
            var lines = text.Replace("\r", "").Split('\n')
                .Select(l => Regex.Replace(l, @"^\s*!.*$|\s+!\s.*$", "")).ToList();
            // Gather the definitions: a line starting with '|' continues the one before.
            var definitions = new List<List<string>>();
            foreach (var line in lines)
            {
                var items = Split(line);
                if (items.Count == 0)
                    continue;
                if (items[0] == "|" && definitions.Count > 0)
                    definitions[definitions.Count - 1].AddRange(items);
                else
                    definitions.Add(items);
            }

            foreach (var d in definitions.Where(d => d.Count >= 3 && d[1] == "=" && !d[0].StartsWith("<")))
            {
                var value = d[2];
                switch (d[0].Trim('"'))
                {
                    case "Start Symbol": startSymbol = value; break;
                    case "Comment Line": commentLine = Unquote(value); break;
                    case "Comment Start": commentStart = Unquote(value); break;
                    case "Comment End": commentEnd = Unquote(value); break;
                    default:
                        if (value.StartsWith("/"))
                            _named[d[0]] = new RegexBasedTerminal(d[0], @"\G(?:" + value.Substring(1, value.Length - 2) + ")");
                        break;
                }
            }
            // Two words 'Comment' 'Line' split apart: join them back.
            foreach (var d in definitions.Where(d => d.Count == 4 && d[0] == "Comment" && d[2] == "="))
            {
                if (d[1] == "Line") commentLine = Unquote(d[3]);
                if (d[1] == "Start") commentStart = Unquote(d[3]);
                if (d[1] == "End") commentEnd = Unquote(d[3]);
            }

            int next = 0;
            var alternatives = new Dictionary<NonTerminal, List<BnfExpression>>();
            foreach (var d in definitions)
            {
                int i = 0;
                if (d[0].StartsWith("@"))
                {
                    next = int.Parse(d[0].Substring(1));
                    i = 1;
                }
                if (d.Count <= i + 1 || !d[i].StartsWith("<") || d[i + 1] != "::=")
                    continue;
                var lhs = NonTerminalOf(d[i]);
                if (!alternatives.TryGetValue(lhs, out var list))
                    alternatives[lhs] = list = new List<BnfExpression>();
                var rhs = new List<string>();
                for (int k = i + 2; k <= d.Count; k++)
                {
                    if (k < d.Count && d[k] != "|")
                    {
                        rhs.Add(d[k]);
                        continue;
                    }
                    var terms = rhs.Select(TermOf).ToList();
                    var rule = new Rule(next++, _symbols[lhs], terms.Select(t => _symbols[t]).ToArray());
                    _ruleList.Add(rule);
                    _rules[(lhs, Key(terms))] = rule;
                    var expr = new BnfExpression(terms.Count == 0 ? _grammar.Empty : terms[0]);
                    for (int t = 1; t < terms.Count; t++)
                        expr = expr + terms[t];
                    list.Add(expr);
                    rhs.Clear();
                }
            }
            foreach (var pair in alternatives)
            {
                var rule = pair.Value[0];
                for (int a = 1; a < pair.Value.Count; a++)
                    rule = rule | pair.Value[a];
                pair.Key.Rule = rule;
                pair.Key.Reduced += (s, e) =>
                {
                    e.ResultNode.Tag = e.ReducedProduction;
                    LastReduced = e.ResultNode;
                };
            }

            _grammar.Root = NonTerminalOf(startSymbol);
            _grammar.MarkReservedWords(_words.ToArray());
            if (commentLine != null)
                _grammar.NonGrammarTerminals.Add(new CommentTerminal("LineComment", commentLine, "\n", "\r"));
            if (commentStart != null && commentEnd != null)
                _grammar.NonGrammarTerminals.Add(new CommentTerminal("BlockComment", commentStart, commentEnd));
        }

        public Grammar Grammar => _grammar;

        /// <summary>The node of the latest reduction of the running parse.</summary>
        public ParseTreeNode LastReduced { get; set; }
        public IList<Rule> Rules => _ruleList;

        public Symbol SymbolOf(BnfTerm term) =>
            _symbols.TryGetValue(term, out var s) ? s : new Symbol(-1, term.Name, true);

        public Rule RuleOf(Production production) =>
            _rules[(production.LValue, Key(production.RValues.Where(t => t != _grammar.Empty)))];

        private static string Key(IEnumerable<BnfTerm> terms) => string.Join("\u0001", terms.Select(t => t.Name));

        private NonTerminal NonTerminalOf(string name)
        {
            if (!_nonterminals.TryGetValue(name, out var nt))
            {
                _nonterminals[name] = nt = new NonTerminal(name.Trim('<', '>'));
                _symbols[nt] = new Symbol(_symbols.Count, nt.Name, false);
            }
            return nt;
        }

        private BnfTerm TermOf(string item)
        {
            if (item.StartsWith("<"))
                return NonTerminalOf(item);
            BnfTerm term;
            if (_named.TryGetValue(item, out var named))
                term = named;
            else
            {
                var text = Unquote(item);
                term = _grammar.ToTerm(text);
                if (Regex.IsMatch(text, @"^[A-Za-z_]\w*$") && !_words.Contains(text))
                    _words.Add(text);
            }
            if (!_symbols.ContainsKey(term))
                _symbols[term] = new Symbol(_symbols.Count, term.Name, true);
            return term;
        }

        private static string Unquote(string s) =>
            s.Length >= 2 && (s[0] == '\'' || s[0] == '"') ? s.Substring(1, s.Length - 2) : s;

        private static List<string> Split(string line)
        {
            var items = new List<string>();
            int pos = 0;
            Match m;
            while (pos < line.Length && (m = Item.Match(line, pos)).Success && m.Length > 0)
            {
                items.Add(m.Groups[1].Value);
                pos += m.Length;
            }
            return items;
        }
    }
}
