/*
 * Offers completion symbols for partly typed script text, choosing a strategy from the text's last
 * character. Each call parses the text into the shared JavaScriptExpression. It then either
 * evaluates parts of it against the context to list instance members, or searches type lookups
 * keyed by namespace for types, static members and namespaces. The reflection caches are built in
 * each constructor after the expression object exists, because they read its namespaces, command
 * types and known types. The global type lookup is static, shared by all instances and rebuilt by
 * the next constructor after any assembly load. The object evaluated at an opening brace is kept
 * between calls until a closing brace or a failed evaluation clears it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using OBBEBEX.Sigma.Scripting.Core;
using OBBEBEX.Sigma.Scripting.JavaScript;

namespace OBBEBEX.Sigma.Scripting.Autocompletion
{
    /// <summary>
    /// A helper that supplies alternatives for auto completion based on the context.
    /// </summary>
    public class AutocompletionHelper : IAutoComplete
    {
        /// <summary>
        /// Context used for every evaluation and variable lookup; it is whatever _AssignContext
        /// returned, which may be a derived context rather than the one passed to the constructor.
        /// </summary>
        private IContext _context;
        /// <summary>
        /// Parser whose latest reduction drives every completion; it also supplies the using
        /// namespaces, command types, command objects and known types that the caches are built
        /// from.
        /// </summary>
        private JavaScriptExpression _expression;
        #region global type lookup

        /// <summary>
        /// True at start and again after each assembly load; only _InitializeGlobalTypeLookupCache
        /// clears it, so the shared lookup is rebuilt by the next constructor rather than when the
        /// assembly loads.
        /// </summary>
        private static bool _cacheNeedsRefresh = true;
        /// <summary>
        /// Serialises the rebuild so concurrent constructors do not build the shared lookup at the
        /// same time; the flag is checked again inside the lock.
        /// </summary>
        private static object _cacheLock = new object();
        /// <summary>
        /// Public top-level types from all assemblies in the app domain, grouped by their full
        /// namespace; types in the global namespace sit under a null key because Type.Namespace is
        /// null for them.
        /// </summary>
        private static ILookup<string, Type> _typeLookup;

        /// <summary>
        /// Characters that may directly precede "new" for EndsWithNew to treat it as the keyword
        /// rather than the tail of a longer identifier.
        /// </summary>
        private static readonly List<char> delimiterChars = new List<char> { '.', '(', ')', ';', ',', '/', ' ', '+', '=', '*', '-', '%', '&', '|' };

        #endregion

        #region namespace lookup
        /// <summary>
        /// Maps each using-namespace to a lookup of the types under it, keyed by the namespace
        /// remainder after that prefix. The context-only constructor never builds it, so it stays
        /// null there and the searches that use it are skipped.
        /// </summary>
        private Dictionary<string, ILookup<string, Type>> _usedNamespaceCaches;
        #endregion

        #region command completion member cache

        /// <summary>
        /// One symbol per static member of a global command type and per public instance member of
        /// a global command object, so overloaded names appear several times.
        /// </summary>
        private List<Symbol> _commandObjects;
        /// <summary>
        /// The command symbols grouped by name; completion takes only the first symbol of each
        /// group, so an overloaded command is offered once.
        /// </summary>
        private ILookup<string, Symbol> _commandSymbolLookup;
        #endregion

        #region keywords
        /// <summary>
        /// Fixed script keywords offered when the typed word is a prefix of them.
        /// </summary>
        private List<Symbol> _keywords;
        #endregion

        #region known types
        /// <summary>
        /// One Type symbol per known type name; when the list is not empty, text ending after "new"
        /// offers only these symbols.
        /// </summary>
        private List<Symbol> _knownTypesList;
        /// <summary>
        /// Known types all grouped under the empty key, so the table searches find them the way
        /// they find types directly inside a used namespace.
        /// </summary>
        private ILookup<string, Type> _knownTypeLookup;

        #endregion
        /// <summary>
        /// Value of the expression before the last opening brace; while it is set, a primary name
        /// also completes against its public instance members.
        /// </summary>
        private object _this;

        /// <summary>
        /// Creates an instance of AutocompletionHelper.
        /// </summary>
        public AutocompletionHelper(IContext context)
        {
            // Defaults: every member is offered, the global table is not searched while typing a
            // name, and namespaces are offered after a dot.
            RestrictCompletions = false;
            AllowFullTypeNameResolution = false;
            IncludeNamespaces = true;

            this._context = _AssignContext(context);
            _expression = new JavaScriptExpression();
            // Resolve all Types by namespace from assemblies in own app domain
            _InitializeGlobalTypeLookupCache();
            // The caches read from _expression, so they must be built after it is assigned. This
            // overload never calls _InitializeUsedNamespaceCaches, so _usedNamespaceCaches stays
            // null and only the global and known-type tables are searched.
            _InitializeGlobalCommandsCache();
            _InitializeKeywordCache();
            _InitializeKnownTypesCache();

            // The handler is static, so the subscription does not keep this instance reachable
            // from the app domain.
            AppDomain.CurrentDomain.AssemblyLoad += _OnAssemblyLoad;
        }
        /// <summary>
        /// Creates an instance of AutocompletionHelper.
        /// </summary>
        public AutocompletionHelper(IContext context, IEnumerable<string> namespaces)
        {
            // Same defaults as the context-only constructor; the namespaces given here go to the
            // expression and each one gets its own cache below.
            RestrictCompletions = false;
            AllowFullTypeNameResolution = false;
            IncludeNamespaces = true;

            this._context = _AssignContext(context);
            _expression = new JavaScriptExpression(namespaces);
            // Resolve all Types by namespace from assemblies in own app domain
            _InitializeGlobalTypeLookupCache();
            _InitializeGlobalCommandsCache();
            // Reads _expression.UsingNamespaces, so it needs the expression created above; one
            // lookup is built per namespace.
            _InitializeUsedNamespaceCaches();
            _InitializeKeywordCache();
            _InitializeKnownTypesCache();

            AppDomain.CurrentDomain.AssemblyLoad += _OnAssemblyLoad;
        }

        /// <summary>
        /// Creates an instance of AutocompletionHelper.
        /// </summary>
        public AutocompletionHelper(IContext context, IEnumerable<string> namespaces, IEnumerable<Type> globalTypes, IEnumerable<object> globalObjects)
        {
            // Global types and objects given to the expression are later offered for primary names
            // by _GetSymbolCompletions, through the member expression's GlobalTypes and
            // GlobalObjects.
            RestrictCompletions = false;
            AllowFullTypeNameResolution = false;
            IncludeNamespaces = true;

            this._context = _AssignContext(context);
            _expression = new JavaScriptExpression(namespaces, globalTypes, globalObjects);
            // Resolve all Types by namespace from assemblies in own app domain
            _InitializeGlobalTypeLookupCache();
            _InitializeGlobalCommandsCache();
            _InitializeUsedNamespaceCaches();
            _InitializeKeywordCache();
            _InitializeKnownTypesCache();

            AppDomain.CurrentDomain.AssemblyLoad += _OnAssemblyLoad;
        }


        /// <summary>
        /// Creates an instance of AutocompletionHelper.
        /// </summary>
        public AutocompletionHelper(IContext context, IEnumerable<Type> knownTypes)
        {
            RestrictCompletions = false;
            AllowFullTypeNameResolution = false;
            // Unlike the other constructors, namespace symbols are off by default here, so
            // _FindMembersInTable adds no namespaces after a dot; _FindMatchingSymbolsInTable
            // still adds them while a name is being typed.
            IncludeNamespaces = false;

            this._context = _AssignContext(context);
            _expression = new JavaScriptExpression(knownTypes);
            // Resolve all Types by namespace from assemblies in own app domain
            _InitializeGlobalTypeLookupCache();
            _InitializeGlobalCommandsCache();
            _InitializeUsedNamespaceCaches();
            _InitializeKeywordCache();
            _InitializeKnownTypesCache();

            AppDomain.CurrentDomain.AssemblyLoad += _OnAssemblyLoad;
        }

        /// <summary>
        /// Creates an instance of AutocompletionHelper.
        /// </summary>
        public AutocompletionHelper(IContext context, IEnumerable<string> namespaces, IEnumerable<Type> globalTypes, IEnumerable<object> globalObjects, IEnumerable<Type> knownTypes)
        {
            RestrictCompletions = false;
            AllowFullTypeNameResolution = false;
            IncludeNamespaces = true;

            this._context = _AssignContext(context);
            // Every source is given to the expression, so used namespaces, global members,
            // commands and known types all contribute to completions.
            _expression = new JavaScriptExpression(namespaces, globalTypes, globalObjects, knownTypes);
            // Resolve all Types by namespace from assemblies in own app domain
            _InitializeGlobalTypeLookupCache();
            _InitializeGlobalCommandsCache();
            _InitializeUsedNamespaceCaches();
            _InitializeKeywordCache();
            _InitializeKnownTypesCache();

            AppDomain.CurrentDomain.AssemblyLoad += _OnAssemblyLoad;
        }

        /// <summary>
        /// When the context implements IContextDerivation, the helper keeps the context that New
        /// returns for a fresh object instead of the one passed in; any other context is kept as
        /// given.
        /// </summary>
        private IContext _AssignContext(IContext context)
        {
            if(context is IContextDerivation)
            {
                return (context as IContextDerivation).New(new object());
            }
            else
            {
                return context;
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="ISymbol"/> that represent the possible alternatives for finishing this expression.
        /// </summary>
        public IEnumerable<ISymbol> GetCompletionAlternatives(string expression)
        {
            // Both counters are filled through ref by GetLatestMemberInfo; argSofar then becomes
            // the NextArg of the argument symbol built for a comma.
            int argSofar = 0;
            int sofar = 0;
            List<ISymbol> completions = new List<ISymbol>();

            // The text must not be empty, because indexing its last character throws for an empty
            // string. That last character picks the strategy below.
            char lastChar = expression[expression.Length - 1];
            switch (lastChar)
            {
                case '.':
                    // After a dot, instance members of the evaluated target are joined by types,
                    // static members and namespaces from the lookups, all marked as the start of a
                    // member.
                    _GetAllMembers(expression, completions);
                    completions.ForEach(s=>((Symbol)s).ExpressionCompletionContext = CompletionContext.BeginMember);
                    break;
                case '(':
                    // After an opening parenthesis, the text before it names what is invoked;
                    // matching symbols are collected for that name and marked as the start of an
                    // invocation.
                    _expression.TryParse(expression);
                    _GetSymbolCompletions(completions, _context);
                    completions.ForEach(s => ((Symbol)s).ExpressionCompletionContext = CompletionContext.BeginInvoke);
                    if(completions.Count(s=>s.Type == SymbolType.Type) > 0)
                    {
                        // Takes the first type completion; it is relabelled a constructor and
                        // given the overloads of the latest member.
                        var symbol = completions.First(s => s.Type == SymbolType.Type) as Symbol;
                        symbol.Type = SymbolType.Constructor;
                        Type type = null;
                        MemberInfo[] members = null;
                        // Fetches the members of the most recent member access in the parsed text.
                        // Each overload that _SkipMember does not drop becomes a binding on the
                        // constructor symbol, so all signatures travel with one symbol.
                        _expression.GetLatestMemberInfo(_context, ref type, ref members, ref sofar);
                        if(members != null && members.Length > 0)
                        {
                            foreach (var memberInfo in members)
                            {
                                if (!_SkipMember(memberInfo))
                                {
                                    symbol.AddBinding(memberInfo, symbol.Type);
                                }
                            }
                        }
                    }
                    break;
                case ',':
                    // A comma inside an argument list yields one symbol for the invoked method or
                    // constructor. It carries every overload that is not skipped and the argument
                    // position taken from argSofar.
                    _expression.TryParse(expression);
                    Type btype = null;
                    MemberInfo[] bMembers = null;
                    _expression.GetLatestMemberInfo(_context, ref btype, ref bMembers, ref argSofar);
                    if (bMembers != null && bMembers.Length > 0)
                    {
                        completions.ForEach(s => ((Symbol)s).ExpressionCompletionContext = CompletionContext.BeginNewArg);

                        SymbolType symbolType;
                        string symbolName;
                        // The first member decides both the kind and the name: a constructor is
                        // named after its declaring type, anything else after the member itself.
                        if (bMembers[0] is ConstructorInfo)
                        {
                            symbolType = SymbolType.Constructor;
                            symbolName = bMembers[0].DeclaringType.Name;
                        }
                        else
                        {
                            symbolType = SymbolType.Method;
                            symbolName = bMembers[0].Name;
                        }

                        var argSymbol = new Symbol { Id = symbolName, ExpressionCompletionContext = CompletionContext.BeginNewArg, Type = symbolType, NextArg = argSofar };
                        foreach (var methodInfo in bMembers)
                        {
                            if (!_SkipMember(methodInfo))
                            {
                                argSymbol.AddBinding(methodInfo, argSymbol.Type);
                            }
                        }

                        completions.Add(argSymbol);
                    }
                    break;
                case '{':
                    // After an opening brace, a block-prefix reduction is evaluated and kept as
                    // _this for completions inside the block. Any exception resets _this; a null
                    // result also ends there, since _AddMembersForObject throws on null.
                    _expression.TryParse(expression);
                    var jse = _expression.LatestReduction;
                    if (jse != null && jse is IBlockPrefixExpression)
                    {
                        try
                        {
                            _this = jse.Evaluate(_context, null);
                            _AddMembersForObject(_this, completions);
                        }
                        catch (Exception)
                        {
                            _this = null;
                        }
                    }
                    break;
                case '}':
                    // Leaving the block stops primary names from completing against the members of
                    // the former _this.
                    _this = null;
                    break;
                case ')':
                    // A closing parenthesis produces no completions.
                    break;
                case '*':
                case '+':
                case '-':
                default:
                    // Operators and any other character land here. Trimming lets "new " count as
                    // ending in "new", and StartsWith("new ") covers a type name already being
                    // typed after it.
                    var trimmed = expression.Trim();
                    // Do we have known types and is this new typename?
                    if (_knownTypesList.Count > 0 && (EndsWithNew(trimmed) || (trimmed.EndsWith("=new")) || trimmed.StartsWith("new ")))
                    {
                        // Then show only this list
                        foreach (var s in _knownTypesList)
                        {
                            completions.Add(s);
                        }
                        break;
                    }
                    // The last character cannot be part of an identifier, for example after ';' or
                    // '='. Nothing is completed, but parsable text is evaluated against the
                    // context with errors discarded, so any effect the evaluation has on the
                    // context stays for later calls.
                    if (!Char.IsLetterOrDigit(lastChar) && lastChar != '_')
                    {
                        if (_expression.TryParse(expression))
                        {
                            try
                            {
                                _expression.Evaluate(_context);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        break;
                    }
                    else
                        _expression.TryParse(expression);
                    // Still inside an identifier: symbols whose names start with the typed text
                    // are collected and marked as incomplete members.
                    _GetSymbolCompletions(completions, _context);
                    completions.ForEach(s => ((Symbol)s).ExpressionCompletionContext = CompletionContext.IncompleteMember);
                    break;

            }

            // Symbols come back in the order their sources were searched; the list is empty when
            // no branch found anything.
            return completions;
        }

        /// <summary>
        /// Checks whether "new" ends the text as a word of its own. "new" is true; "x=new" and "a
        /// new" are true because '=' and ' ' are delimiters; "renew" is false because 'e' is not.
        /// </summary>
        private static bool EndsWithNew(string expression)
        {
            var isNew = false;

            if (expression.EndsWith("new")) // new ends the expression
            {
                if (expression.Length == 3) // new is the only word in the expression
                {
                    isNew = true;
                }
                else
                {
                    // see if new is a special delimiter character
                    if (delimiterChars.Contains(expression[expression.Length - 4]))
                    {
                        isNew = true;
                    }
                }
            }

            return isNew;
        }

        /// <summary>
        /// Completes after a dot. It parses the text, takes the text of the last member access,
        /// lists members of whatever that access evaluates to, then searches every type table for
        /// that text.
        /// </summary>
        private void _GetAllMembers(string expression, List<ISymbol> completions)
        {
            _expression.TryParse(expression);
            var lastReduced = _expression.LatestReduction;
            if (lastReduced != null)
            {
                string incompleteExpression;
                var elements = new List<ScriptElement>();
                // Member expressions are collected from the reduction; the last one is the access
                // just before the dot, and its text is what the tables match.
                lastReduced.FindElements(elements, (m => m is MemberExpression), true, true);
                MemberExpression lastMemberExpression = null;
                if (elements.Count > 0)
                {
                    lastMemberExpression = elements.Last() as MemberExpression;
                    incompleteExpression = lastMemberExpression.Expression;
                }
                else
                {
                    incompleteExpression = lastReduced.Expression;
                }
                // A method-call reduction is evaluated as a whole, so the members of its return
                // value are listed; other reductions go through the member-expression path.
                if (lastReduced is MethodCallExpression)
                    _FindAllMembersByEvaluatingMethodCallInContext(_context, (MethodCallExpression)lastReduced, incompleteExpression, completions);
                else
                    _FindAllMembersByEvaluationInContext(_context, lastMemberExpression, incompleteExpression, completions);


                // Check if we have namespaces to search through, otherwise search all known types
                if (_usedNamespaceCaches != null)
                {
                    // Each used-namespace table is searched in addition to the global table below.
                    foreach (var core in _usedNamespaceCaches.Values)
                    {
                        _FindMembersInTable(core, incompleteExpression, completions);
                    }
                }
                // Unlike _GetSymbolCompletions, the global table is searched here whatever
                // AllowFullTypeNameResolution says.
                _FindMembersInTable(_typeLookup, incompleteExpression, completions);

                if (_knownTypesList.Count > 0)
                {
                    // Known types share the empty key, so static members of a known type named by
                    // the text are found here.
                    _FindMembersInTable(_knownTypeLookup, incompleteExpression, completions);
                }
            }
        }

        /// <summary>
        /// Adds instance members of the value the member expression stands for; when no member
        /// expression exists, or the value is null or cannot be obtained, nothing is added.
        /// </summary>
        private void _FindAllMembersByEvaluationInContext(IContext context, MemberExpression lastMemberExpression, string incompleteExpression, List<ISymbol> completions)
        {
            if (lastMemberExpression != null)
            {
                // For a primary member expression, the text is read only when the context has a
                // variable of that name; a missing variable or a null value adds nothing.
                if (lastMemberExpression.IsPrimary)
                {
                    if (context.HasVariable(incompleteExpression))
                    {
                        var value = context.GetValue(incompleteExpression);
                        if (value != null)
                        {
                            _AddMembersForObject(value, completions);
                            // No Namespace is simple, just variable member completion
                            return;
                        }

                    }
                }
                else
                {
                    // Any other member expression is evaluated itself; an exception is swallowed
                    // and leaves value null, so nothing is added.
                    var targetExpression = lastMemberExpression as JavaScriptElement;
                    if (targetExpression != null)
                    {
                        object value = null;

                        // Check for local or global variables
                        try
                        {
                            value = targetExpression.Evaluate(context, null);
                        }
                        catch (Exception) { }

                        if (value != null)
                            _AddMembersForObject(value, completions);
                    }
                }
            }

        }

        /// <summary>
        /// Evaluates the whole call and lists the members of its result; an exception or a null
        /// result adds nothing.
        /// </summary>
        private void _FindAllMembersByEvaluatingMethodCallInContext(IContext context, MethodCallExpression methodCallExpression, string incompleteExpression, List<ISymbol> completions)
        {
            if (methodCallExpression != null)
            {
                object value = null;
                try
                {
                    value = methodCallExpression.Evaluate(context, null);
                }
                catch (Exception) { }

                if (value != null)
                    _AddMembersForObject(value, completions);
            }

        }

        /// <summary>
        /// Callers pass a non-null value. For a DeferredMemberInvocation, the members named by its
        /// MemberName are looked up on its Target's runtime type and only properties and fields
        /// among them are added; any other value adds all its public instance members.
        /// </summary>
        private void _AddMembersForObject(object targetValue, List<ISymbol> completions)
        {
            if (targetValue is MemberExpression.DeferredMemberInvocation)
            {
                MemberExpression.DeferredMemberInvocation dmi = targetValue as MemberExpression.DeferredMemberInvocation;
                object memberTargetInstance = dmi.Target;
                string memberName = dmi.MemberName;

                var members = memberTargetInstance.GetType().GetMember(memberName);

                foreach (var mi in members)
                {
                    if (mi is PropertyInfo || mi is FieldInfo)
                        _AddMember(mi, completions);
                }

            }
            else
            {
                var members = targetValue.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance);
                foreach (var mi in members)
                {
                    _AddMember(mi, completions);
                }
            }
        }

        /// <summary>
        /// Turns one member into a symbol. Methods become Method symbols, and properties and fields
        /// both become Property; constructors, events and nested types are dropped. Overloads are
        /// not merged, so each one becomes its own symbol.
        /// </summary>
        private void _AddMember(MemberInfo member, List<ISymbol> completions)
        {
            if (_SkipMember(member))
                return;

            SymbolType symbolType;
            switch (member.MemberType)
            {
                case MemberTypes.Method:
                    symbolType = SymbolType.Method;
                    break;
                case MemberTypes.Property:
                case MemberTypes.Field:
                    symbolType = SymbolType.Property;
                    break;
                default:
                    return;
            }

            var symbol = new Symbol { Id = member.Name, Type = symbolType };
            symbol.AddBinding(member, symbol.Type);
            completions.Add(symbol);
        }


        /// <summary>
        /// Searches one table after a dot. It first tries the text as a namespace, then as a type
        /// whose static members are listed, and finally adds namespaces that begin with the text
        /// when IncludeNamespaces is set.
        /// </summary>
        private void _FindMembersInTable(ILookup<string, Type> typeLookup, string incompleteExpression, List<ISymbol> completions)
        {

            // Check if last word in incompleteExpression is an exact match of an namespace in usedNamespaceCache
            var lookups = typeLookup.Where(t => !string.IsNullOrEmpty(t.Key) && t.Key.Equals(incompleteExpression, StringComparison.InvariantCultureIgnoreCase));
            // An exact namespace match lists that namespace's types; with the global table, the
            // text "System" adds the types of the System group.
            if (lookups.Count() > 0)
            {
                var lookup = lookups.First();
                // This check is case-sensitive although the match above is not, so "system" finds
                // the group but adds none of its types.
                if (lookup.Key.StartsWith(incompleteExpression, false, CultureInfo.InvariantCulture))
                {
                    foreach (var t in lookup)
                    {
                        // is this type editable?
                        if (!_SkipType(t))
                        {
                            var symbol = new Symbol { Id = t.Name, Type = SymbolType.Type };
                            symbol.AddBinding(t, symbol.Type);
                            completions.Add(symbol);
                        }

                    }
                }
            }
            else
            {
                // The text is not a namespace. If it has a dot, the part before the last dot is
                // tried as a namespace and the last word as an exact type name, and all of that
                // type's public static members are listed.
                int lastDelim = incompleteExpression.LastIndexOf('.');
                // Is this a namespace reference?
                if (lastDelim >= 0)
                {
                    var prefixNs = incompleteExpression.Substring(0, lastDelim);

                    // Check if last word is known namespace cache
                    var ns_lookups = typeLookup.Where(t => !string.IsNullOrEmpty(t.Key) && t.Key.Equals(prefixNs, StringComparison.InvariantCultureIgnoreCase));
                    if (ns_lookups.Count() > 0)
                    {

                        var lastWord = incompleteExpression.Substring(lastDelim + 1);
                        _AddMemberCompletions(incompleteExpression, ns_lookups, completions, lastWord, m => true);
                    }
                }
                else
                {
                    // Check if there exists any namespace with no identifiers at all?
                    var ns_lookups = typeLookup.Where(t => string.IsNullOrEmpty(t.Key));
                    // No dot: the type is looked for in the group whose key is null or empty. With
                    // a table for the used namespace "System", typing "Math." gives "Math", which
                    // is not a key; the empty-key group holds the types directly in System, so all
                    // public static members of Math are added.
                    if (ns_lookups.Count() > 0)
                    {
                        string lastWord = incompleteExpression;

                        _AddMemberCompletions(incompleteExpression, ns_lookups, completions, lastWord, m => true);
                    }
                }
            }

            // Also offer the namespaces that begin with incompleteExpression
            if (IncludeNamespaces)
            {
                // Namespaces starting with the text are offered by their last segment only. For
                // "System" against the global table, System.IO gives "IO" and
                // System.Collections.Generic gives "Generic"; the exact match and the scripting
                // library's own JavaScript namespace are left out.
                var startMatches = typeLookup.Where(t => !string.IsNullOrEmpty(t.Key) && t.Key.StartsWith(incompleteExpression, true, CultureInfo.InvariantCulture));
                foreach (var match in startMatches)
                {
                    if (!match.Key.Equals("OBBEBEX.Sigma.Scripting.JavaScript") && !match.Key.Equals(incompleteExpression, StringComparison.InvariantCultureIgnoreCase))
                    {
                        string availNs;
                        int lastDot = match.Key.LastIndexOf('.');
                        if (lastDot >= 0)
                        {
                            // should not include previous delims
                            availNs = match.Key.Substring(lastDot + 1);
                        }
                        else
                        {
                            availNs = match.Key;
                        }

                        var symbol = new Symbol { Id = availNs, Type = SymbolType.Namespace };
                        symbol.AddBinding(match, symbol.Type);
                        completions.Add(symbol);
                    }
                }
            }
        }

        /// <summary>
        /// Collects symbols for a name being typed. It reads the reduction left by the caller's
        /// TryParse, so a parse of the current text must come first. It searches the context,
        /// _this, keywords, global members and then the type tables.
        /// </summary>
        private void _GetSymbolCompletions(List<ISymbol> completions, IContext context)
        {
            var lastReduced = _expression.LatestReduction;
            if (lastReduced != null)
            {
                string incompleteExpression;
                var elements = new List<ScriptElement>();
                lastReduced.FindElements(elements, (m => m is MemberExpression), true, true);
                MemberExpression lastMemberExpression = null;
                if (elements.Count > 0)
                {
                    lastMemberExpression = elements.Last() as MemberExpression;
                    incompleteExpression = lastMemberExpression.Expression;
                }
                else
                {
                    incompleteExpression = lastReduced.Expression;
                }

                // Without any member expression, only the type tables below run, matched against
                // the reduction's whole text.
                if (lastMemberExpression != null)
                {
                    // A primary name completes against several sources, each filtered by a
                    // case-insensitive prefix match.
                    if (lastMemberExpression.IsPrimary)
                    {
                        // Members of _this are filtered by the member name rather than by the
                        // whole text, and are mapped to kinds the same way as in _AddMember.
                        if (_this != null)
                        {
                            var properties = _this.GetType().GetMembers(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name.StartsWith(lastMemberExpression.MemberName, true, CultureInfo.InvariantCulture));
                            foreach (var member in properties)
                            {
                                if (_SkipMember(member))
                                    continue;

                                SymbolType symbolType;
                                switch (member.MemberType)
                                {
                                    case MemberTypes.Method:
                                        symbolType = SymbolType.Method;
                                        break;
                                    case MemberTypes.Property:
                                    case MemberTypes.Field:
                                        symbolType = SymbolType.Property;
                                        break;
                                    default:
                                        continue;
                                }

                                var symbol = new Symbol { Id = member.Name, Type = symbolType };
                                symbol.AddBinding(member, symbol.Type);
                                completions.Add(symbol);
                            }
                        }

                        // add matching variables from context
                        var varNames = context.VariableNames.Where(var => var.StartsWith(incompleteExpression, true, CultureInfo.InvariantCulture));
                        // Variable symbols are bound to the context itself, not to a member.
                        foreach (var varName in varNames)
                        {
                            var varSymbol = new Symbol { Id = varName, Type = SymbolType.Variable };
                            varSymbol.AddBinding(context, varSymbol.Type);
                            completions.Add(varSymbol);
                        }

                        // Keywords match by prefix, so "va" offers "var " with its trailing space.
                        var filteredKeywords = _keywords.Where(s => s.Id.StartsWith(incompleteExpression, true, CultureInfo.InvariantCulture));
                        foreach (var k in filteredKeywords)
                        {
                            completions.Add(k);
                        }

                        // Resolve item in globalObjects
                        if (lastMemberExpression.GlobalObjects != null)
                        {
                            // Public instance members of global objects are added without a
                            // binding, and each one is labelled Method whatever its kind.
                            foreach (var scriptObject in lastMemberExpression.GlobalObjects)
                            {
                                var members = scriptObject.GetType().GetMembers(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name.StartsWith(incompleteExpression, true, CultureInfo.InvariantCulture));
                                foreach (var member in members)
                                {
                                    if (_SkipMember(member))
                                        continue;

                                    var symbol = new Symbol { Id = member.Name, Type = SymbolType.Method };
                                    completions.Add(symbol);
                                }
                            }
                        }

                        // Resolve all Static members in Global Types
                        if (lastMemberExpression.GlobalTypes != null)
                        {
                            // Only public static members of global types are offered; they are
                            // also unbound and labelled Method.
                            foreach (var globalType in lastMemberExpression.GlobalTypes)
                            {
                                var members = globalType.GetMembers(BindingFlags.Static | BindingFlags.Public).Where(m => m.Name.StartsWith(incompleteExpression, true, CultureInfo.InvariantCulture));
                                foreach (var member in members)
                                {
                                    if (_SkipMember(member))
                                        continue;

                                    var symbol = new Symbol { Id = member.Name, Type = SymbolType.Method };
                                    completions.Add(symbol);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Check for local or global variables
                        // Check first if we have a variable in context that exactly matches the target
                        var targetExpression = lastMemberExpression.Target;
                        // A primary target is read straight from the context; any other target is
                        // evaluated with exceptions swallowed. Members of the value's type are
                        // then kept when they start with the member name, so "Co" keeps Count and
                        // Contains if the type has them.
                        if (targetExpression != null)
                        {
                            object value = null;
                            if ((targetExpression is MemberExpression) && (targetExpression as MemberExpression).IsPrimary)
                            {
                                value = context.GetValue(targetExpression.Expression);
                            }
                            else
                            {
                                try
                                {
                                    value = targetExpression.Evaluate(context, null);
                                }
                                catch (Exception) { }
                            }

                            if (value != null)
                            {

                                // Add all exposed members
                                var members = value.GetType().GetMembers(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name.StartsWith(lastMemberExpression.MemberName, true, CultureInfo.InvariantCulture));
                                foreach (var member in members)
                                {
                                    if (_SkipMember(member))
                                        continue;

                                    SymbolType symbolType;
                                    switch (member.MemberType)
                                    {
                                        case MemberTypes.Method:
                                            symbolType = SymbolType.Method;
                                            break;
                                        case MemberTypes.Property:
                                        case MemberTypes.Field:
                                            symbolType = SymbolType.Property;
                                            break;
                                        default:
                                            continue;
                                    }

                                    var symbol = new Symbol { Id = member.Name, Type = symbolType };
                                    symbol.AddBinding(member, symbol.Type);
                                    completions.Add(symbol);
                                }
                            }
                        }
                    }
                }

                // Check if we have namespaces to search through, otherwise search all known types
                if (_usedNamespaceCaches != null)
                {

                    // Each used-namespace table is matched against the typed text.
                    foreach (var core in _usedNamespaceCaches.Values)
                    {
                        _FindMatchingSymbolsInTable(core, incompleteExpression, completions);
                    }
                }
                // The global table is keyed by full namespaces and is searched only when full type
                // name resolution is allowed.
                if (AllowFullTypeNameResolution)
                {
                    _FindMatchingSymbolsInTable(_typeLookup, incompleteExpression, completions);
                }
                if (_knownTypesList.Count > 0)
                {
                    _FindMatchingSymbolsInTable(_knownTypeLookup, incompleteExpression, completions);
                }

            }
        }

        /// <summary>
        /// Matches a partly typed name against one table. Text with a dot is tried as namespace
        /// plus type start, or as type plus member start; text without a dot is matched against
        /// empty-key types and commands. Namespaces starting with the text are always appended.
        /// </summary>
        private void _FindMatchingSymbolsInTable(ILookup<string, Type> typeLookup, string incompleteExpression, List<ISymbol> completions)
        {
            // Check if last word in incompleteExpression is an exact match of an namespace in usedNamespaceCache
            var lastDelim = incompleteExpression.LastIndexOf('.');

            if (lastDelim >= 0)
            {
                var prefix = incompleteExpression.Substring(0, lastDelim);

                // Check if last word is known namespace cache
                var ns_lookups = typeLookup.Where(t => t.Key != null && t.Key.Equals(prefix, StringComparison.InvariantCultureIgnoreCase));
                // The part before the last dot is a namespace key, so types in it starting with
                // the last segment are added. With a table for "System", "IO.Fi" finds the key
                // "IO" and offers File, FileInfo and the other types there starting with "Fi".
                if (ns_lookups.Count() > 0)
                {

                    // Find types beginning with last word?
                    var typename = incompleteExpression.Substring(lastDelim + 1);

                    var types = ns_lookups.Where(t => t.Key != null && t.Key.Equals(prefix, StringComparison.InvariantCultureIgnoreCase)).First().Where(t => t.Name.StartsWith(typename, true, CultureInfo.InvariantCulture));
                    // The key must also match the prefix with case preserved, so "io.Fi" finds the
                    // group but adds nothing.
                    if (ns_lookups.First().Key.StartsWith(prefix, false, CultureInfo.InvariantCulture))
                    {
                        foreach (var t in types)
                        {
                            if (!_SkipType(t))
                            {
                                var symbol = new Symbol { Id = t.Name, Type = SymbolType.Type };
                                symbol.AddBinding(t, symbol.Type);
                                completions.Add(symbol);
                            }
                        }
                    }
                }
                else
                {
                    // Is there is previous delimiter
                    lastDelim = prefix.LastIndexOf('.');
                    // The prefix is not a namespace, so its own last segment is taken as a type
                    // inside the namespace before it. With a table for "System", "IO.File.Ex"
                    // gives namespace "IO", type "File" and member start "Ex", so Exists is
                    // offered.
                    if (lastDelim >= 0)
                    {
                        var prefixNs = prefix.Substring(0, lastDelim);

                        ns_lookups = typeLookup.Where(t => t.Key != null && t.Key.Equals(prefixNs, StringComparison.InvariantCultureIgnoreCase));
                        if (ns_lookups.Count() > 0)
                        {
                            string lastWord = prefix.Substring(lastDelim + 1);

                            _AddMemberCompletions(incompleteExpression, prefix, ns_lookups, completions, lastWord);
                        }
                    }
                    else
                    {
                        // Check if there exists any namespace with no identifiers at all?
                        ns_lookups = typeLookup.Where(t => string.IsNullOrEmpty(t.Key));
                        // A prefix without a dot is taken as a type in the empty-key group. With a
                        // table for "System", "Math.Ma" offers the static members of Math starting
                        // with "Ma", such as Max.
                        if (ns_lookups.Count() > 0)
                        {
                            _AddMemberCompletions(incompleteExpression, prefix, ns_lookups, completions, prefix);
                        }
                    }
                }
            }
            else
            {
                // Only the group with the empty key is searched: types directly in a used
                // namespace, or the known types. The global table has no such key, because types
                // without a namespace sit under null.
                var ns_lookups = typeLookup.Where(t => t.Key != null && t.Key.Equals(string.Empty, StringComparison.InvariantCultureIgnoreCase));
                if (ns_lookups.Count() > 0)
                {
                    // Find types beginning with last word?
                    var typename = incompleteExpression;
                    var types = ns_lookups.First().Where(t => t.Name.StartsWith(typename, true, CultureInfo.InvariantCulture));
                    var ns = ns_lookups.First().Key;

                    foreach (var t in types)
                    {
                        if (!_SkipType(t))
                        {
                            // The matched key is empty here, so the id is always the bare type
                            // name.
                            var typeName = string.IsNullOrEmpty(ns) ? t.Name : $"{ns}.{t.Name}";
                            var symbol = new Symbol { Id = typeName, Type = SymbolType.Type };
                            symbol.AddBinding(t, symbol.Type);
                            completions.Add(symbol);
                        }
                    }
                }

                // Commands whose names start with the text are offered once per name, using the
                // first symbol in each group.
                foreach (var command in _commandSymbolLookup.Where(c => c.Key.StartsWith(incompleteExpression, true, CultureInfo.InvariantCulture)))
                {
                    completions.Add(command.First());
                }
            }

            // Also check if incompleteExpression exists as prefix in the namespace
            // Only add namespaces until there are no dots!

            var prefix2 = "";
            // The text before the last dot decides which part of a matching namespace key is
            // shown.
            int lastDelim2 = incompleteExpression.LastIndexOf('.');
            if (lastDelim2 >= 0)
            {
                prefix2 = incompleteExpression.Substring(0, lastDelim2);
            }


            var startMatches = typeLookup.Where(t => t.Key != null && t.Key.StartsWith(incompleteExpression, true, CultureInfo.InvariantCulture));
            foreach (var match in startMatches)
            {
                // The text itself is not offered again; this comparison is case-sensitive, unlike
                // the prefix match above.
                if (!match.Key.Equals(incompleteExpression))
                {
                    string availNs;
                    bool startsWithPrefix = true;
                    // For "System.Co" against the global table, the shown part starts after
                    // "System.", so System.Collections gives "Collections" and
                    // System.Collections.Generic gives "Collections.Generic". Keys that differ in
                    // case from the typed prefix are dropped.
                    if (lastDelim2 >= 0)
                    {
                        // should not include previous delims
                        availNs = match.Key.Substring(lastDelim2 + 1);

                        // Also include at least the number of dots of the prefix
                        startsWithPrefix = match.Key.StartsWith(prefix2, false, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        availNs = match.Key;
                    }

                    if (startsWithPrefix)
                    {
                        var symbol = new Symbol { Id = availNs, Type = SymbolType.Namespace };
                        symbol.AddBinding(match, symbol.Type);
                        completions.Add(symbol);
                    }
                }
            }
        }


        /// <summary>
        /// Never skips a type unless RestrictCompletions is set. Then a type marked
        /// DesignTimeVisible(false) is skipped, and otherwise only a type whose ScriptableType
        /// attribute has IsVisibleToAutocompletion set is kept; a type with neither attribute is
        /// skipped.
        /// </summary>
        private bool _SkipType(Type t)
        {
            if (RestrictCompletions)
            {
                var browsableAttr = t.GetCustomAttributes(typeof(DesignTimeVisibleAttribute), true).FirstOrDefault() as DesignTimeVisibleAttribute;
                if (browsableAttr != null && !browsableAttr.Visible)
                {
                    return true;
                }
                var scriptableType = t.GetCustomAttributes(typeof(ScriptableTypeAttribute), true).FirstOrDefault() as ScriptableTypeAttribute;
                if (scriptableType != null && scriptableType.IsVisibleToAutocompletion)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// With RestrictCompletions set, members marked EditorBrowsable Never are skipped.
        /// Special-name methods, such as property accessors and operator methods, are always
        /// skipped.
        /// </summary>
        private bool _SkipMember(MemberInfo m)
        {
            if (RestrictCompletions)
            {
                var browsableAttr = m.GetCustomAttributes(typeof(EditorBrowsableAttribute), true).FirstOrDefault() as EditorBrowsableAttribute;
                if (browsableAttr != null && (browsableAttr.State == EditorBrowsableState.Never))
                {
                    return true;
                }
            }
            var methodInfo = m as MethodInfo;
            if (methodInfo != null)
            {
                if (methodInfo.IsSpecialName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Completes members of a type named inside a dotted path. The member prefix is whatever
        /// follows fullName and its dot: "IO.File.Ex" with fullName "IO.File" gives "Ex".
        /// </summary>
        private void _AddMemberCompletions(string incompleteExpression, string fullName, IEnumerable<IGrouping<string, Type>> typegroups, List<ISymbol> completions, string typename)
        {
            var memberName = incompleteExpression.Substring(fullName.Length + 1);
            _AddMemberCompletions(incompleteExpression, typegroups, completions, typename, m => m.Name.StartsWith(memberName, true, CultureInfo.InvariantCulture));
        }


        /// <summary>
        /// Lists public static members of one type that pass the selector, building one symbol per
        /// name.
        /// </summary>
        private void _AddMemberCompletions(string incompleteExpression, IEnumerable<IGrouping<string, Type>> typegroups, List<ISymbol> completions, string typename, Func<MemberInfo, bool> selector)
        {
            // Only the first group is searched, and the type name must match exactly, case
            // included; the first such type supplies the members.
            var types = typegroups.First().Where(t => t.Name.Equals(typename, StringComparison.InvariantCulture));

            if (types.Count() > 0)
            {
                var members = types.First().GetMembers(BindingFlags.Static | BindingFlags.Public).Where(selector);
                foreach (var m in members)
                {
                    // EditorBrowsable Never hides a member here even when RestrictCompletions is
                    // off; _SkipMember is not used in this method.
                    var browsableAttr = m.GetCustomAttributes(typeof(EditorBrowsableAttribute), true).FirstOrDefault() as EditorBrowsableAttribute;
                    if (browsableAttr != null && (browsableAttr.State == EditorBrowsableState.Never))
                    {
                        continue;
                    }
                    var sid = m.Name;
                    var symbol = new Symbol { Id = sid };
                    symbol.AddBinding(m, symbol.Type);


                    // Methods share one symbol per name, while each field or property gets its own
                    // symbol; any other member kind, such as a nested type, is logged and skipped.
                    switch (m.MemberType)
                    {
                        case MemberTypes.Method:
                            symbol.Type = SymbolType.Method;

                            // Prevent duplicate symbols (this will happen with overloaded functions)
                            if (completions.Count(s => s.Id == sid) == 0)
                                completions.Add(symbol);
                            else
                            {
                                // Add the additional bindings to existing symbol
                                (completions.First(s => s.Id == sid) as Symbol).AddBinding(m, symbol.Type);
                            }
                            break;
                        case MemberTypes.Field:
                            symbol.Type = SymbolType.Field;
                            completions.Add(symbol);
                            break;
                        case MemberTypes.Property:
                            symbol.Type = SymbolType.Property;
                            completions.Add(symbol);
                            break;
                        default:
                            LogUtility.Error(string.Format("Unexpected member type matching the incomplete expression {0}", incompleteExpression));
                            continue;
                    }

                }
            }
        }

        /// <summary>
        /// Starts with an empty map, then builds one lookup per using-namespace of the expression;
        /// a null or empty name is ignored.
        /// </summary>
        private void _InitializeUsedNamespaceCaches()
        {
            _usedNamespaceCaches = new Dictionary<string, ILookup<string, Type>>();
            foreach (var ns in _expression.UsingNamespaces)
            {
                _InitializeNamespaceCache(ns);
            }
        }

        /// <summary>
        /// Collects public types from every loaded assembly whose namespace starts with ns, and
        /// stores them under ns keyed by the rest of their namespace. If no assembly yields any
        /// types, nothing is stored for ns.
        /// </summary>
        private void _InitializeNamespaceCache(string ns)
        {
            if (string.IsNullOrEmpty(ns))
                return;

            // Fetch all assemblies and fetch all types beginning with ns
            // There may be several matches of the ns-statement
            // Aggregate all types as a lookup with same namespace
            IEnumerable<Type> lastCache = null;
            foreach (var cur in AppDomain.CurrentDomain.GetAssemblies())
            {
                var curExportedTypes = _GetExportedTypes(cur);
                if (curExportedTypes == null)
                    continue;
                if(!curExportedTypes.Any())
                    continue;
                var filtered = curExportedTypes.Where(t => !string.IsNullOrEmpty(t.Namespace) && t.Namespace.StartsWith(ns));
                // Union merges the types of each assembly into one sequence and drops any
                // duplicates.
                lastCache = lastCache == null ? filtered : lastCache.Union(filtered);
            }

            if (lastCache == null)
                return;

            // The key skips ns and the following dot. For ns "System", System.Collections.Generic
            // is keyed "Collections.Generic", and System itself gets the empty key because
            // position 7 is past its length of 6.
            int pos = ns.Length + 1;
            var newLookup = lastCache.ToLookup(t => string.IsNullOrEmpty(t.Namespace) || pos >= t.Namespace.Length ? string.Empty : t.Namespace.Substring(pos), t => t);
            _usedNamespaceCaches.Add(ns, newLookup);
        }

        /// <summary>
        /// Builds the shared lookup once, or again after an assembly load. The flag is checked
        /// outside and inside the lock, so only one thread rebuilds it and later instances skip the
        /// work.
        /// </summary>
        private static void _InitializeGlobalTypeLookupCache()
        {
            if (_cacheNeedsRefresh)
            {
                lock (_cacheLock)
                {
                    if (_cacheNeedsRefresh)
                    {
                        // Initialize Types 
                        IEnumerable<Type> lastCache = null;
                        foreach (var cur in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            var curCache = _GetExportedTypes(cur);
                            // Union merges the exported types of all assemblies and drops
                            // duplicates.
                            lastCache = lastCache == null ? curCache : lastCache.Union(curCache);
                        }
                        _typeLookup = lastCache.ToLookup(t => t.Namespace, t => t);
                        _cacheNeedsRefresh = false;
                    }
                }
            }
        }

        /// <summary>
        /// Creates symbols for the static members of command types and the public instance members
        /// of command objects. Methods, properties and fields keep their own kinds, and other
        /// members are dropped. The symbols are then grouped by name for prefix matching.
        /// </summary>
        private void _InitializeGlobalCommandsCache()
        {
            _commandObjects = new List<Symbol>();
            foreach (var commandType in _expression.GlobalCommandTypes)
            {
                foreach (var member in commandType.GetMembers(BindingFlags.Static | BindingFlags.Public))
                {
                    SymbolType symbolType;
                    switch (member.MemberType)
                    {
                        case MemberTypes.Method:
                            symbolType = SymbolType.Method;
                            break;
                        case MemberTypes.Property:
                            symbolType = SymbolType.Property;
                            break;
                        case MemberTypes.Field:
                            symbolType = SymbolType.Field;
                            break;
                        default:
                            continue;
                    }
                    var symbol = new Symbol { Id = member.Name, Type = symbolType };
                    symbol.AddBinding(member, symbol.Type);
                    _commandObjects.Add(symbol);
                }
            }
            foreach (var commandObject in _expression.GlobalCommandObjects)
            {
                foreach (var member in commandObject.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
                {
                    SymbolType symbolType;
                    switch (member.MemberType)
                    {
                        case MemberTypes.Method:
                            symbolType = SymbolType.Method;
                            break;
                        case MemberTypes.Property:
                            symbolType = SymbolType.Property;
                            break;
                        case MemberTypes.Field:
                            symbolType = SymbolType.Field;
                            break;
                        default:
                            continue;
                    }
                    var symbol = new Symbol { Id = member.Name, Type = symbolType };
                    symbol.AddBinding(member, symbol.Type);
                    _commandObjects.Add(symbol);
                }
            }
            _commandSymbolLookup = _commandObjects.ToLookup(s => s.Id);
        }

        /// <summary>
        /// Some entries end in a space, so accepting "function ", "return ", "var " or "use
        /// namespace " also inserts the separator that follows them.
        /// </summary>
        private void _InitializeKeywordCache()
        {
            string[] keywords = { "else", "false", "for", "function ", "if", "new", "null", "return ", "true", "use namespace ", "var ", "while", "with" };
            _keywords = new List<Symbol>();
            foreach (var k in keywords)
            {
                _keywords.Add(new Symbol { Type = SymbolType.Keyword, Id = k });
            }
        }

        /// <summary>
        /// Builds the name list used after "new" and the lookup used for member completion. Both
        /// come from the same KnownTypes, and every type in the lookup sits under the empty key.
        /// </summary>
        private void _InitializeKnownTypesCache()
        {
            _knownTypesList = new List<Symbol>();
            foreach (var knownType in _expression.KnownTypes)
            {
                _knownTypesList.Add(new Symbol { Type = SymbolType.Type, Id = knownType.Name });
            }
            _knownTypeLookup = _expression.KnownTypes.ToLookup(t => string.Empty, t => t);
        }

        /// <summary>
        /// Returns the public top-level types of an assembly. When some types fail to load, the
        /// ones that did load are kept; any other failure gives an empty sequence, so callers never
        /// see an exception from here.
        /// </summary>
        private static IEnumerable<Type> _GetExportedTypes(Assembly asm)
        {
            IEnumerable<Type> exportedTypes = null;

            try { exportedTypes = asm.GetTypes().Where(t => t != null && t.IsPublic); } catch (ReflectionTypeLoadException ex) { exportedTypes = ex.Types.Where(t => t != null && t.IsPublic); } catch (Exception) { exportedTypes = new Type[0]; }

            return exportedTypes;
        }

        /// <summary>
        /// Only marks the shared type lookup as stale; the next AutocompletionHelper constructor
        /// rebuilds it, and instances already built keep using the cached lookup until then.
        /// </summary>
        private static void _OnAssemblyLoad(object sender, AssemblyLoadEventArgs eventArgs)
        {
            _cacheNeedsRefresh = true;
        }

        /// <summary>
        /// If set to true (default), then namespaces matching the expression are offered as completions.
        /// </summary>
        public bool IncludeNamespaces { get; set; }

        /// <summary>
        /// Allow resolving fully qualified type names.
        /// </summary>
        public bool AllowFullTypeNameResolution { get; set; }

        /// <summary>
        /// Only present Symbols if the type is adorned with <see cref="ScriptableTypeAttribute"/> .IsVisibleToAutocompletion = true and the member is not adorned with <see cref="EditorBrowsableAttribute"/> .State = Never.
        /// </summary>
        public bool RestrictCompletions { get; set; }

    }
}
