/*
 * Turns script text into an element tree and runs it. Parse drives one shared LALR parser, built
 * from the embedded grammar. Its handlers turn each terminal into a literal or plain element, and
 * each reduction, by its rule number, into a specific element class; the root token's element
 * becomes ExpressionTree. The scope, the current Options object, the global objects and the
 * extension-method table are handed to elements as they are built. Evaluate parses on demand,
 * copies statement callbacks into the context, runs the tree and turns errors into
 * ScriptException. GetLatestMemberInfo and RenameVariable work on the raw text to support editing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    /// <summary>
    /// A script of the JavaScript dialect with units: parses the text with the grammar
    /// JavaScript.grm, builds one element per reduction and evaluates the tree in a context.
    /// </summary>
    public class JavaScriptExpression : IExpressionParser
    {
        public enum StringUnquotingOptions
        {
            None,
            DoubleQuotes,
            DoubleQuotesAndSinqleQuotes
        }

        public class ScriptOptions
        {
            /// <summary>
            /// The default strips both kinds of quote; _CreateTerminal shows how each option treats
            /// a literal.
            /// </summary>
            public StringUnquotingOptions StringUnquotingOption { get; set; } = StringUnquotingOptions.DoubleQuotesAndSinqleQuotes;

            /// <summary>Lets "length" bind to a member named "Length".</summary>
            public bool AcceptJavaScriptMemberNameConventions { get; set; }
        }

        /// <summary>
        /// Built once, on first use, from the embedded grammar text and shared by every instance.
        /// Its event handlers are per-parse state, which is why Parse locks on it.
        /// </summary>
        private static readonly Lazy<LALRParser> Parser = new Lazy<LALRParser>(() =>
        {
            using (var stream = typeof(JavaScriptExpression).Assembly.GetManifestResourceStream("OBBEBEX.Sigma.Scripting.JavaScript.JavaScript.grm"))
            using (var reader = new StreamReader(stream))
                return new LALRParser(reader.ReadToEnd());
        });

        private readonly Scope _scope = new Scope();
        private readonly IEnumerable<object> _globalObjects;
        /// <summary>
        /// Maps a method name, then the receiver type (the first lambda parameter's type), to the
        /// compiled delegate. The table is handed to each MethodCallExpression built during a
        /// parse.
        /// </summary>
        private readonly Dictionary<string, Dictionary<Type, Delegate>> _extensionMethods = new Dictionary<string, Dictionary<Type, Delegate>>();
        private Func<string, int, bool> _beforeStatementExecute;
        private Func<string, int, Exception, bool> _onStatementExecuted;
        private string _expression = "";

        public JavaScriptExpression() : this(null, null, null, null) { }

        public JavaScriptExpression(IEnumerable<string> namespaces) : this(namespaces, null, null, null) { }

        public JavaScriptExpression(IEnumerable<Type> knownTypes) : this(null, null, null, knownTypes) { }

        public JavaScriptExpression(IEnumerable<string> namespaces, IEnumerable<Type> globalTypes, IEnumerable<object> globalObjects)
            : this(namespaces, globalTypes, globalObjects, null) { }

        public JavaScriptExpression(IEnumerable<string> namespaces, IEnumerable<Type> globalTypes, IEnumerable<object> globalObjects, IEnumerable<Type> knownTypes)
        {
            if (namespaces != null)
                _scope.UsingNamespaces.AddRange(namespaces);
            // Global command types and known types both end up in the scope's global types. ToList
            // copies them, so later changes to the caller's sequences do not reach this instance.
            GlobalCommandTypes = (globalTypes ?? Enumerable.Empty<Type>()).ToList();
            KnownTypes = (knownTypes ?? Enumerable.Empty<Type>()).ToList();
            foreach (var t in GlobalCommandTypes.Concat(KnownTypes))
                _scope.GlobalTypes.Add(t);
            _globalObjects = (globalObjects ?? Enumerable.Empty<object>()).ToList();
            Options = new ScriptOptions();
        }

        public ScriptOptions Options { get; set; }

        public IScriptableQuantityProvider QuantityProvider
        {
            get => _scope.QuantityProvider;
            set => _scope.QuantityProvider = value;
        }

        public IScope Scope => _scope;

        public IList<string> UsingNamespaces => _scope.UsingNamespaces;

        /// <summary>Types whose static members a script calls by name.</summary>
        public IEnumerable<Type> GlobalCommandTypes { get; private set; }

        /// <summary>Objects whose members are offered to a script as commands.</summary>
        public IEnumerable<object> GlobalCommandObjects => _globalObjects;

        /// <summary>Types a script may construct by their short name.</summary>
        public IEnumerable<Type> KnownTypes { get; private set; }

        /// <summary>The element of the whole script (null before a successful parse).</summary>
        public JavaScriptElement ExpressionTree { get; private set; }

        /// <summary>The last element reduced by the latest parse, complete or not.</summary>
        public JavaScriptElement LatestReduction { get; private set; }

        public string Expression => _expression;

        public ExpressionType ExpressionType => ExpressionType.JavaScript;

        /// <summary>Parses the script; a syntax error raises ScriptException with its line and column.</summary>
        public void Parse(string expression)
        {
            // Null is treated as empty text. The tree and the latest reduction are cleared first,
            // so a failed parse leaves no tree behind.
            _expression = expression ?? "";
            ExpressionTree = null;
            LatestReduction = null;
            try
            {
                // The parser is static and shared, so the lock keeps one parse at a time from
                // firing another parse's handlers.
                lock (Parser.Value)
                {
                    var parser = Parser.Value;
                    // Each token gets its element in UserObject as soon as it is read or reduced.
                    // A reduction therefore finds its children's elements on its child tokens, as
                    // the element constructors and rule 71 below expect.
                    TokenReadHandler read = (p, e) => e.Token.UserObject = _CreateTerminal(e.Token);
                    ReduceHandler reduce = (p, e) => LatestReduction = (JavaScriptElement)(e.Token.UserObject = _CreateReduction(e.Token));
                    parser.OnTokenRead += read;
                    parser.OnReduce += reduce;
                    try
                    {
                        ExpressionTree = parser.Parse(_expression).UserObject as JavaScriptElement;
                    }
                    finally
                    {
                        // Removed even after a failure; if left attached, they would build
                        // elements for this instance during any later parse.
                        parser.OnTokenRead -= read;
                        parser.OnReduce -= reduce;
                    }
                }
            }
            catch (ParseException e)
            {
                // Keeps what was reduced before the syntax error for callers that inspect a
                // partial parse, for example after TryParse.
                LatestReduction = e.LastReduction?.UserObject as JavaScriptElement;
                // One is added to the parser's line and column, for both the message and the
                // exception's position.
                throw new ScriptException($"{e.Message}. Line {e.Location.LineNr + 1}, column {e.Location.ColumnNr + 1}", e.Location.LineNr + 1, e.Location.ColumnNr + 1);
            }
        }

        /// <summary>Parses without throwing; LatestReduction holds what was reduced before an error.</summary>
        public bool TryParse(string expression)
        {
            // Besides syntax errors, an InvalidOperationException raised while parsing is also
            // reported as false.
            try
            {
                Parse(expression);
                return true;
            }
            catch (ScriptException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Evaluates the parsed script in the context and gives the value of its last statement (or
        /// of a return). An error of the script comes out as ScriptException; AbortScriptException
        /// passes through.
        /// </summary>
        public object Evaluate(IContext context)
        {
            // Reparses the stored text when there is no tree, for example after a failed parse.
            if (ExpressionTree == null)
                Parse(_expression);
            var callback = context as IContextCallback;
            // The handlers given to NotifyBeforeStatementExecute and NotifyOnStatementExecuted are
            // copied into the context on every run, and they switch its callbacks on. If neither
            // is set, the context's callbacks are left as they are.
            if (callback != null && _beforeStatementExecute != null)
            {
                callback.BeforeStatementExecute = (s, l) => _beforeStatementExecute(s, l);
                callback.CallbacksActivated = true;
            }
            if (callback != null && _onStatementExecuted != null)
            {
                callback.OnStatementExecuted = (s, l, x) => _onStatementExecuted(s, l, x);
                callback.CallbacksActivated = true;
            }
            try
            {
                return ExpressionTree.Evaluate(context, null);
            }
            catch (ReturnControlException r)
            {
                // A top-level return ends the script and its value is the result; undefined is
                // given as null.
                return r.ReturnValue is UndefinedType ? null : r.ReturnValue;
            }
            catch (TargetInvocationException e) when (!(e.InnerException is AbortScriptException) && !(e.InnerException is ScriptException))
            {
                throw new ScriptException(e.InnerException.Message, e.InnerException);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
            catch (Exception e) when (!(e is ScriptException) && !(e is AbortScriptException))
            {
                throw new ScriptException(e.Message, e);
            }
        }

        /// <summary>
        /// Renames only bare-name references (PrimaryExpression). It splices the new name into the
        /// text at each token position, last position first so the earlier positions stay valid,
        /// then reparses. For example, renaming x in "x = x + 1" edits position 4 and then position
        /// 0. It does nothing when no tree exists.
        /// </summary>
        public void RenameVariable(string varName, string newName)
        {
            if (ExpressionTree == null)
                return;
            var names = new List<ScriptElement>();
            ExpressionTree.FindElements(names, e => e is PrimaryExpression p && p.Variable.VarName == varName, true);
            var text = _expression;
            foreach (var e in names.OrderByDescending(e => e.Token.Location.Position))
                text = text.Substring(0, e.Token.Location.Position) + newName + text.Substring(e.Token.Location.Position + varName.Length);
            // The tree is rebuilt, so elements taken from the old tree no longer belong to
            // ExpressionTree.
            Parse(text);
        }

        public void NotifyBeforeStatementExecute(Func<string, int, bool> beforeStatementExecute)
        {
            _beforeStatementExecute = beforeStatementExecute;
        }

        public void NotifyOnStatementExecuted(Func<string, int, Exception, bool> onStatementExecuted)
        {
            _onStatementExecuted = onStatementExecuted;
        }

        /// <summary>Makes a compiled expression callable as a method of its first parameter's type.</summary>
        public void RegisterExtensionMethod<T>(string methodName, Expression<T> expression)
        {
            // The first lambda parameter's type is the receiver, so T needs at least one
            // parameter. Registering the same name and type again replaces the earlier delegate.
            var lambda = (LambdaExpression)expression;
            var targetType = lambda.Parameters.First().Type;
            if (!_extensionMethods.TryGetValue(methodName, out var byType))
                _extensionMethods[methodName] = byType = new Dictionary<Type, Delegate>();
            byType[targetType] = lambda.Compile();
        }

        /// <summary>
        /// For a call being typed ("obj.Method(a, "): the type that holds the method (or the type
        /// being constructed), its overloads, and how many arguments are written so far.
        /// </summary>
        public void GetLatestMemberInfo(IContext context, ref Type type, ref MemberInfo[] members, ref int argumentsSoFar)
        {
            // Scans back from the end for the innermost unclosed "(" and counts the commas at its
            // level. For "f(g(x), " the comma is counted at depth 0, the ")" raises depth to 1,
            // the "(" of g lowers it back to 0, and the "(" after f becomes open. That gives one
            // argument so far and callee f.
            int depth = 0, commas = 0, open = -1;
            for (int i = _expression.Length - 1; i >= 0 && open < 0; i--)
            {
                var c = _expression[i];
                if (c == ')') depth++;
                else if (c == '(' && depth-- == 0) open = i;
                else if (c == ',' && depth == 0) commas++;
            }
            // With no unclosed parenthesis, all ref arguments are left unchanged.
            if (open < 0)
                return;
            argumentsSoFar = commas;
            int start = open;
            // Extends back over name characters, including dots, so "a.b.Method(" gives the callee
            // a.b.Method.
            while (start > 0 && (char.IsLetterOrDigit(_expression[start - 1]) || "_$.".IndexOf(_expression[start - 1]) >= 0))
                start--;
            var callee = _expression.Substring(start, open - start);
            var isNew = _expression.Substring(0, start).TrimEnd().EndsWith("new");
            var dot = callee.LastIndexOf('.');
            var memberName = dot < 0 ? callee : callee.Substring(dot + 1);
            var boundType = _scope.TryBindType(callee);
            // A callee that binds as a type, or a preceding new keyword, means a constructor call.
            // Members are then the public constructors, or null when new precedes a name that
            // binds to no type.
            if (boundType != null || isNew)
            {
                type = boundType;
                members = boundType?.GetConstructors().Cast<MemberInfo>().ToArray();
                return;
            }
            // A bare name that is not a type leaves type and members as they were.
            if (dot < 0)
                return;
            var target = callee.Substring(0, dot);
            // The target is first tried as a type name, for a static call. Otherwise a fresh
            // expression with the same namespaces, types, globals, quantity provider and options
            // evaluates the target text in the context, and the runtime type of the result is
            // used. A parse failure or script error leaves type null.
            type = _scope.TryBindType(target);
            if (type == null)
            {
                var probe = new JavaScriptExpression(_scope.UsingNamespaces, _scope.GlobalTypes, _globalObjects) { QuantityProvider = QuantityProvider, Options = Options };
                if (probe.TryParse(target))
                {
                    try
                    {
                        type = probe.Evaluate(context)?.GetType();
                    }
                    catch (ScriptException)
                    {
                    }
                }
            }
            if (type != null)
                members = type.GetMethods().Where(m => m.Name == memberName).Cast<MemberInfo>().ToArray();
        }

        private JavaScriptElement _CreateTerminal(TerminalToken token)
        {
            switch (token.Symbol.Name)
            {
                case "IntegerLiteral":
                    // An integer literal too large for int, such as 3000000000, becomes a double
                    // instead.
                    if (int.TryParse(token.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i))
                        return new LiteralElement(token, i);
                    return new LiteralElement(token, double.Parse(token.Text, CultureInfo.InvariantCulture));
                case "DecimalLiteral":
                    return new LiteralElement(token, double.Parse(token.Text, CultureInfo.InvariantCulture));
                case "StringLiteral":
                    var quote = token.Text[0];
                    // With DoubleQuotes only a double-quoted literal is stripped, so 'a' keeps its
                    // quotes; with None every literal keeps them. Stripping drops the first and
                    // last characters, so "ab" gives ab.
                    var unquote = Options.StringUnquotingOption == StringUnquotingOptions.DoubleQuotesAndSinqleQuotes
                        || Options.StringUnquotingOption == StringUnquotingOptions.DoubleQuotes && quote == '"';
                    return new LiteralElement(token, unquote ? token.Text.Substring(1, token.Text.Length - 2) : token.Text);
                case "true":
                    return new LiteralElement(token, true);
                case "false":
                    return new LiteralElement(token, false);
                case "null":
                    return new LiteralElement(token, null);
                default:
                    return new JavaScriptElement(token);
            }
        }

        private JavaScriptElement _CreateReduction(NonterminalToken token)
        {
            // Maps each reduction's rule number to the element class that represents it. Any rule
            // not listed gets a plain JavaScriptElement.
            switch (token.Rule.Id)
            {
                case 4:
                case 5: return new StatementList(token);
                case 19:
                case 149: return new EmptyStatement(token);
                case 21: return new ContinueStatement(token);
                case 22: return new BreakStatement(token);
                case 23: return new ObjectLiteralElement(token);
                case 26:
                case 27: return new NameValueListElement(token);
                case 34:
                case 36:
                case 40:
                case 41:
                case 56:
                case 57: return new ArgumentListElement(token);
                // Elements that resolve names receive the shared scope. Member and call elements
                // also receive the options and either the global objects or the extension-method
                // table.
                case 35:
                case 37: return new NewInstanceExpression(token, _scope);
                case 38:
                case 39: return new MethodCallExpression(token, Options, _scope, _extensionMethods);
                case 44: return new ArrayExpression(token);
                case 45:
                case 46:
                case 48:
                case 50: return new MemberExpression(token, Options, _scope, _globalObjects);
                case 49: return new ObjectBlockExpression(token);
                case 51: return new PrimaryExpression(token, Options, _scope);
                case (int)JavaScriptProductionRules.UnitConstantExpression:
                case (int)JavaScriptProductionRules.UnitConstant2: return new UnitConstantElement(token, _scope);
                case 63:
                case 64: return new QuantityElement(token, _scope);
                case 71:
                    // Child 1 is the operator element built earlier by one of rules 73 to 77, and
                    // it supplies the assignment type.
                    var assignment = new AssignmentElement(token, ((AssignmentOperator)token.Tokens[1].UserObject).AssignmentType);
                    var names = new List<ScriptElement>();
                    ((ScriptElement)token.Tokens[0].UserObject).FindElements(names, e => e is MemberExpression || e is PrimaryExpression, true);
                    // A plain assignment to a bare name declares it: the workspace writes its scripts and journals so ("X = new T(parent, \"X\");").
                    if (assignment.AssignmentType == AssignmentType.Equals && names.Count == 2 && names[1] is PrimaryExpression primary)
                        primary.AllowImplicitVariableAssignement = true;
                    return assignment;
                case 73: return new AssignmentOperator(token, AssignmentType.Equals);
                case 74: return new AssignmentOperator(token, AssignmentType.Plus_Equals);
                case 75: return new AssignmentOperator(token, AssignmentType.Minus_Equals);
                case 76: return new AssignmentOperator(token, AssignmentType.Multiply_Equals);
                case 77: return new AssignmentOperator(token, AssignmentType.Divide_Equals);
                case 81:
                case 83:
                case 85:
                case 86:
                case 88:
                case 89:
                case 90:
                case 91:
                case 93:
                case 94:
                case 96:
                case 97:
                case 98: return new BinaryExpression(token);
                case 100: return new UnaryOperatorElement(token, UnaryOperator.Not);
                case 101: return new UnaryNegationElement(token);
                case (int)JavaScriptConstants.Rule_IncrementDecrementElement1_Id_Plus:
                case (int)JavaScriptConstants.Rule_IncrementDecrementElement1_Id_Dash:
                case (int)JavaScriptConstants.Rule_IncrementDecrementElement_Plus_Plus_Id:
                case (int)JavaScriptConstants.Rule_IncrementDecrementElement_Dash_Dash_Id: return new IncrementDecrementElement(token);
                case (int)JavaScriptConstants.Rule_IfStatement_If_Lparen_Rparen_Else:
                case (int)JavaScriptConstants.Rule_IfStatement_If_Lparen_Rparen_Else2: return new IfStatement(token);
                case (int)JavaScriptConstants.Rule_IterationStatement_Do_While_Lparen_Rparen_Semicol:
                case (int)JavaScriptConstants.Rule_IterationStatement_While_Lparen_Rparen:
                case (int)JavaScriptConstants.Rule_IterationStatement_For_Lparen_Semicol_Semicol_Rparen:
                case (int)JavaScriptConstants.Rule_IterationStatement_For_Lparen_Semicol_Semicol_Rparen2:
                case (int)JavaScriptConstants.Rule_IterationStatement_For_Lparen_Id_In_Id_Rparen:
                case (int)JavaScriptConstants.Rule_IterationStatement_For_Lparen_Var_Id_In_Id_Rparen: return new IterationStatement(token);
                case 127: return null; // an empty for clause is missing, as IterationStatement expects
                case 128:
                case 199: return new ReturnStatement(token);
                case 130: return new VariableStatementElement(token, _scope);
                case (int)JavaScriptProductionRules.JavascriptVariableDeclaration1:
                case (int)JavaScriptProductionRules.JavascriptVariableDeclaration2: return new VariableDeclarationElement(token, _scope);
                case 137: return new InitializerElement(token);
                case (int)JavaScriptConstants.Rule_FunctionDeclaration_Function_Id_Lparen_Rparen_Lbrace_Rbrace:
                case (int)JavaScriptConstants.Rule_FunctionDeclaration_Function_Id_Lparen_Rparen_Lbrace_Rbrace2: return new FunctionDeclaration(token, _scope);
                case (int)JavaScriptConstants.Rule_FunctionExpression_Function_Lparen_Rparen_Lbrace_Rbrace:
                case (int)JavaScriptConstants.Rule_FunctionExpression_Function_Lparen_Id_Rparen_Lbrace_Rbrace: return new FunctionExpression(token);
                case 142: return new UseNamespaceStatement(token, _scope);
                case 143:
                case 144: return new NamespaceListElement(token, _scope);
                default: return new JavaScriptElement(token);
            }
        }
    }
}
