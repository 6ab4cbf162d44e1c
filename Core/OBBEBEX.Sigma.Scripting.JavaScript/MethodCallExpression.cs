/*
 * Turns a parsed method-call node into a runtime call and into a static return type. The
 * constructor reads the grammar rule of the nonterminal token, splits the callee text and finds
 * the argument list element. Evaluate branches first on the rule and then on how the callee
 * MemberExpression classifies itself. It can construct types, call static methods and registered
 * script-function delegates, or reach an instance method through a chain of reflection fallbacks.
 * Optional IContextCallback hooks run around most invocations. ComputeType follows a similar
 * lookup order through _GetMethodInfo and _GetGlobalCommandMethod to report the return type
 * without running the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    /// <summary>
    /// Expression node for a call with an argument list. The scope, options and extension-method
    /// table it receives at construction are kept for the life of the node and reused by every
    /// Evaluate and ComputeType call.
    /// </summary>
    public class MethodCallExpression : PredicateElement, IBlockPrefixExpression
    {
        /// <summary>
        /// Callee text before its last dot, for example "a.b" for "a.b.c". It is an empty string
        /// when the callee has no dot, and it is set only under rule 38.
        /// </summary>
        private string _target;
        /// <summary>
        /// Callee text after its last dot, for example "c" for "a.b.c", or the whole text when
        /// there is no dot. The static-method branch of Evaluate and the lookups in ComputeType use
        /// it as the method name.
        /// </summary>
        private string _memberName;
        /// <summary>
        /// Full callee text taken from the first child element's Expression before it is split into
        /// _target and _memberName.
        /// </summary>
        private string _fullMemberRef;
        /// <summary>
        /// Assigned only under rule 38, and only when the first child element is a
        /// MemberExpression. Otherwise it stays null. The rule 38 branches of Evaluate and
        /// ComputeType dereference it whenever the callee is not a NewInstanceExpression.
        /// </summary>
        private MemberExpression _memberExpression;
        /// <summary>
        /// First ArgumentListElement found beneath the argument-list child, or null when the search
        /// collects none. Several paths hand this unevaluated node to a callee so that the callee
        /// evaluates the arguments itself.
        /// </summary>
        private ArgumentListElement _arglistElement;
        /// <summary>
        /// Scope used at evaluation time by Scope.TryBindType and Scope.TryBindGenericType when a
        /// method name has to be resolved as a type name.
        /// </summary>
        private IScope _scope;
        /// <summary>
        /// Method name mapped to receiver type and delegate. The reference passed to the
        /// constructor is stored as is, so entries added to that dictionary later are visible to
        /// this node. The instance-call fallback invokes a matching delegate with the receiver as
        /// its first argument.
        /// </summary>
        private readonly Dictionary<string, Dictionary<Type, Delegate>> registeredExtensionMethods;
        /// <summary>
        /// Options forwarded to the CLRType method lookups and to the CLRType constructor.
        /// </summary>
        private JavaScriptExpression.ScriptOptions _options;

        public MethodCallExpression(Token token, JavaScriptExpression.ScriptOptions options, IScope scope,
            Dictionary<string, Dictionary<Type, Delegate>> registeredExtensionMethods) : base(token)
        {
            // The scope, options and extension table are stored before the rule switch, because
            // the default case throws before any of them would otherwise be kept.
            _options = options;
            _scope = scope;
            this.registeredExtensionMethods = registeredExtensionMethods;
            _arglistElement = null;

            JavaScriptElement arglistExpression = null;
            var ntoken = token as NonterminalToken;
            // The rule id selects how the child tokens are read. Evaluate and ComputeType switch
            // on the same ids, so a new grammar rule needs a case in all three methods.
            switch (ntoken.Rule.Id)
            {
                case 38: //<method call expression> ::= SimpleStartToken <argument list> CloseParenToken
                    arglistExpression = ntoken.Tokens[1].UserObject as JavaScriptElement;
                    // Child 0 holds the callee element. Its Expression text is the dotted name
                    // that is split just below.
                    var member = ntoken.Tokens[0].UserObject as JavaScriptElement;
                    if (member is MemberExpression)
                    {
                        _memberExpression = member as MemberExpression;
                    }

                    _fullMemberRef = member.Expression;
                    // The split uses the last dot. For "console.log" the target is "console" and
                    // the member is "log". For "Math.max.apply" the target is "Math.max" and the
                    // member is "apply".
                    var pos = _fullMemberRef.LastIndexOf('.');
                    if (pos >= 0)
                    {
                        _target = _fullMemberRef.Substring(0, pos);
                        _memberName = _fullMemberRef.Substring(pos + 1);
                    }
                    else
                    {
                        // When there is no dot, for example "f", the target is empty and the
                        // member name is "f".
                        _target = "";
                        _memberName = _fullMemberRef;
                    }

                    break;
                case 39: //<method call expression> ::= RestrictableToken SimpleStartToken <argument list> CloseParenToken
                    // Rule 39 records only the argument child. _memberExpression, _target,
                    // _memberName and _fullMemberRef stay null, and Evaluate re-reads child 0
                    // itself.
                    arglistExpression = ntoken.Tokens[1].UserObject as JavaScriptElement;
                    break;
                default:
                    LogUtility.Error("MethodCallExpression used in unknown context");
                    throw new NotImplementedException("MethodCallExpression used in unknown context");
            }

            // FindElements fills the list with every element under the argument child that passes
            // the predicate. Only the first collected ArgumentListElement is kept, and the field
            // stays null when none is found.
            if (arglistExpression != null)
            {
                var arglistElements = new List<ScriptElement>();
                arglistExpression.FindElements(arglistElements, e => e is ArgumentListElement);
                if (arglistElements.Count > 0)
                {
                    _arglistElement = arglistElements[0] as ArgumentListElement;
                }
            }
        }

        /// <summary>
        /// Null unless the node was built from rule 38 with a MemberExpression callee.
        /// </summary>
        public MemberExpression Member
        {
            get { return _memberExpression; }
        }

        public ArgumentListElement ArgumentList
        {
            get { return _arglistElement; }
        }

        /// <summary>
        /// Gathers the variable names this call reads. The member's names go into a local list
        /// first, and any entry equal to the member's full Expression text is dropped. For a callee
        /// "obj.run", the name "obj.run" is not reported but other names it yields are. Names from
        /// the argument list go straight into the caller's list.
        /// </summary>
        public override void CollectVariables(IList<string> variableList)
        {
            var localVars = new List<string>();
            if (Member != null)
            {

                Member.CollectVariables(localVars);
                foreach (var str in localVars)
                {
                    if (str != Member.Expression)
                    {
                        variableList.Add(str);
                    }
                }
            }
            if (_arglistElement != null)
            {
                _arglistElement.CollectVariables(variableList);
            }
        }

        /// <summary>
        /// This calls the method dynamically based on the arguments passed in.
        /// It is closest to an overloaded function.
        /// </summary>
        public override object Evaluate(IContext context, object input)
        {
            // Stays null when no branch assigns it. Examples are a NewInstanceExpression callee
            // that does not evaluate to a ScriptType, or a classification the inner switch does
            // not list.
            object evalResult = null;

            var ntoken = Token as NonterminalToken;
            switch (ntoken.Rule.Id)
            {
                case 38: //<method call expression> ::= SimpleStartToken <argument list> CloseParenToken
                    {
                        var instanceExpressionToken = ntoken.Tokens[0];
                        var arglistElementToken = ntoken.Tokens[1];

                        // A NewInstanceExpression callee is evaluated first. When it yields a
                        // ScriptType, that type builds the instance from the unevaluated argument
                        // element and this node.
                        var ntok = instanceExpressionToken.UserObject as NewInstanceExpression;
                        if (ntok != null)
                        {
                            var scriptType = ntok.Evaluate(context, null) as ScriptType;
                            if (scriptType != null)
                            {
                                evalResult = scriptType.CreateInstance(context, _arglistElement, this);
                            }
                        }
                        else
                        {
                            // In every other rule 38 case, the callee's classification against the
                            // current context decides the path.
                            var exprType = _memberExpression.ExpressionType(context);
                            switch (exprType)
                            {
                                case MemberExpression.MemberExpressionType.MemberIsType:
                                    {
                                        // The callee names a type, so the call constructs it. The
                                        // argument element is passed unevaluated.
                                        var scriptType = _memberExpression.MemberType(context);
                                        evalResult = scriptType.CreateInstance(context, _arglistElement, this);
                                    }
                                    break;
                                case MemberExpression.MemberExpressionType.TargetIsType:
                                    {
                                        // The part before the member names a type. The script type
                                        // invokes its static method by _memberName and evaluates
                                        // the argument element itself.
                                        var scriptType = _memberExpression.TargetType(context);
                                        evalResult = scriptType.InvokeStaticMethod(_memberName, context, _arglistElement);
                                    }
                                    break;
                                case MemberExpression.MemberExpressionType.UnknownTarget:
                                case MemberExpression.MemberExpressionType.InstanceCommand:
                                    {
                                        // The receiver is only known at run time. The callee is
                                        // evaluated, the receiver object is found, and then the
                                        // method is looked up on the receiver's runtime type.
                                        Type targetType = null;
                                        var methodName = "";
                                        var memberexpr = instanceExpressionToken.UserObject as MemberExpression;
                                        // The method name comes from the callee MemberExpression
                                        // rather than from _memberName. Both come from the same
                                        // callee under rule 38.
                                        methodName = memberexpr.MemberName;
                                        // This stays null when evaluating the callee throws
                                        // ScriptException and the generic-type fallback does not
                                        // apply. The classification check below then decides what
                                        // happens next.
                                        object targetCandidate = null;
                                        //Try to evaluate it first if the target is an instance. If exception is thrown, evaluate as newtype. Choose the evaluation alternative that does not throw an exception
                                        try
                                        {
                                            targetCandidate = memberexpr.Evaluate(context, input); //tries to evaluate if it instance or newtype expression. 
                                        }
                                        catch (ScriptException)
                                        {
                                            // make a CLRType from the arguments and try to bind it generically
                                            var argtype_args = _arglistElement != null ? _arglistElement.Evaluate(context, null) as ArgumentList : null;
                                            // Generic-type fallback applies when every argument
                                            // evaluates to a non-null CLRType. For Name(A, B),
                                            // where A and B evaluate to CLRType, the member name
                                            // is bound as a generic type with type arguments
                                            // [A.Type, B.Type]. A CLRType wrapping the closed type
                                            // is returned. One null or non-CLRType argument skips
                                            // this.
                                            if (argtype_args != null && argtype_args.ArgumentValues.All(a => a != null && a.GetType() == typeof(CLRType)))
                                            {

                                                var argarray_from_argtype_args = argtype_args.ArgumentValues.Select(arg => ((CLRType)arg).Type).ToArray();
                                                var method_as_newtype = Scope.TryBindGenericType(_scope, memberexpr.MemberName, argarray_from_argtype_args);

                                                if (method_as_newtype != null)
                                                {
                                                    evalResult = new CLRType(method_as_newtype, _options);
                                                    // This break leaves the classification switch, so
                                                    // the closed generic type becomes the result without
                                                    // any method lookup.
                                                    break;
                                                }

                                            }


                                        }
                                        // The classification is read again after evaluation. If it
                                        // now reports something other than an unknown target or an
                                        // instance command, Evaluate re-enters itself with the
                                        // same input and takes the matching case of the
                                        // classification switch.
                                        var memType = memberexpr.ExpressionType(context);
                                        if (memType != MemberExpression.MemberExpressionType.UnknownTarget && memType != MemberExpression.MemberExpressionType.InstanceCommand)
                                        {
                                            evalResult = Evaluate(context, input); //recursion to handle the situation
                                        }
                                        else
                                        {
                                            var targetobj = targetCandidate;

                                            // A deferred member invocation is unwrapped to the
                                            // object it was captured on. Method lookup and
                                            // invocation then use that object.
                                            if (targetobj is MemberExpression.DeferredMemberInvocation)
                                            {
                                                targetobj = ((MemberExpression.DeferredMemberInvocation)targetobj).Target;
                                            }

                                            if (targetobj == null)
                                            {
                                                if (!context.TryGetValue("this", out targetobj))
                                                {
                                                    var error =
                                                        "Member {0} of the expression {1} evaluates to null. Line #{2}, column #{3}";

                                                    var errorMessage = string.Format(error,
                                                        memberexpr.Expression,
                                                        Expression, memberexpr.ElementLocation.LineNr + 1,
                                                        memberexpr.ElementLocation.ColumnNr + 1);
                                                    LogUtility.Error(errorMessage);
                                                    throw new NullReferenceException(errorMessage);
                                                }
                                                else
                                                {
                                                    targetType = targetobj.GetType();
                                                }
                                            }
                                            else if (targetobj is MemberExpression.DeferredMemberInvocation)
                                            {
                                                targetType = ((MemberExpression.DeferredMemberInvocation)targetobj).Target
                                                    .GetType();
                                            }
                                            else
                                            {
                                                targetType = targetobj.GetType();
                                            }

                                            // First preference is a method on the receiver that
                                            // takes one ArgumentListElement. It is looked up with
                                            // ArgumentBindingFlags.ExactBinding and is invoked
                                            // only when an argument element exists.
                                            var me = targetType.GetMethod(methodName, new[] { typeof(ArgumentListElement) },
                                                    ArgumentBindingFlags.ExactBinding);

                                            //Check if the method has been declared with arglistElement as its opt's input. Otherwise evaluate argument elements at 'call-time'.
                                            if (_arglistElement != null && me != null)
                                            {
                                                evalResult = me.Invoke(targetobj, new object[] { _arglistElement });
                                            }
                                            else
                                            {
                                                // Otherwise the arguments are evaluated here. Any
                                                // ScriptType value is replaced by its
                                                // TypeSystemType, so reflection receives the
                                                // underlying type object. The raw values stay in
                                                // argtype_args for the typed lookups below.
                                                var arglistelements = arglistElementToken.UserObject as JavaScriptElement;
                                                var argtype_args = arglistelements.Evaluate(context, null) as ArgumentList;

                                                var targetArgList = new List<object>();
                                                foreach (var arg in argtype_args.ArgumentValues)
                                                {
                                                    if (arg is ScriptType)
                                                    {
                                                        targetArgList.Add(((ScriptType)arg).TypeSystemType);
                                                    }
                                                    else
                                                    {
                                                        targetArgList.Add(arg);
                                                    }
                                                }

                                                var targetArgArray = targetArgList.ToArray();

                                                // When the receiver is a script function value, it
                                                // is evaluated in a fresh child context with the
                                                // converted argument array.
                                                if (targetobj is IFunctionExpression)
                                                {
                                                    //This is the case when the function expression return a function
                                                    //as in something like this: function f(x){ return function(y){return x+y;}; }
                                                    var expr = (targetobj as IFunctionExpression);
                                                    IContext bodyContext;
                                                    // A context that supports derivation gets a new
                                                    // object as its derivation key, so each such call
                                                    // gets its own child. Other contexts use plain
                                                    // New().
                                                    if (context is IContextDerivation)
                                                    {
                                                        //For method calls to already bound functions (functions which are returned by functions are there themselves and not node definitions)
                                                        //a new object is passed as the derivation parameter in order for the context to keep track of which function it is being called in from
                                                        bodyContext = ((IContextDerivation)context).New(new object());
                                                    }
                                                    else
                                                    {
                                                        bodyContext = context.New();
                                                    }

                                                    evalResult = expr.Evaluate(targetArgArray, bodyContext);

                                                    //Has the arguments been altered a call to a method used? In that case they need to be updated.
                                                    for (var i = 0; i < targetArgArray.Length; i++)
                                                    {
                                                        // The variable name is the argument's source text.
                                                        // An argument such as "a+1" is normally not a
                                                        // variable name, so HasVariable fails and nothing is
                                                        // rebound.
                                                        var varName = argtype_args.ArgumentElements[i].Expression;
                                                        if (context.HasVariable(varName) &&
                                                            !object.Equals(context.GetValue(varName), targetArgArray[i]))
                                                        {
                                                            context.BindVariable(varName, targetArgArray[i]);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Dynamic objects are asked first. When HasMethod
                                                    // reports the name, InvokeMethod gets the converted
                                                    // arguments, and the break leaves the classification
                                                    // switch so that the reflection lookups and
                                                    // callbacks below are skipped. When HasMethod is
                                                    // false, reflection still runs.
                                                    if (targetobj is IDynamicObject)
                                                    {
                                                        // Allow use of methods on dynamic properties
                                                        var dynamicObj = targetobj as IDynamicObject;
                                                        if (dynamicObj.HasMethod(methodName))
                                                        {
                                                            evalResult = dynamicObj.InvokeMethod(methodName, targetArgArray);
                                                            break;
                                                        }
                                                    }

                                                    // Argument types come from runtime values, with null
                                                    // typed as object. For (1, "a", null) the types are
                                                    // Int32, String and Object.
                                                    var arglist = argtype_args.ArgumentValues;
                                                    var argtypes = new List<Type>();
                                                    foreach (var item in arglist)
                                                    {
                                                        var itetype = item != null ? item.GetType() : typeof(object);
                                                        argtypes.Add(itetype);
                                                    }
                                                    Type[] argumentTypes = argtypes.ToArray();
                                                    // When CLRType.GetMethod finds a match with these
                                                    // types, the raw ArgumentValues are passed unchanged
                                                    // in the else branch below.
                                                    MethodInfo mi = CLRType.GetMethod(targetType, methodName, argumentTypes, _options);

                                                    object[] args = null;
                                                    if (mi == null)
                                                    {
                                                        //Support cases where the agrument types are identical
                                                        if ((argumentTypes.Length > 0) && (argumentTypes.All(t => t == argumentTypes[0])))
                                                        {
                                                            Type argType = argumentTypes[0];

                                                            mi = targetType.GetMethod(methodName, new[] { argType.MakeArrayType() });
                                                            // Method found when arguments are encapsulated within an array
                                                            Array arr = Array.CreateInstance(argType, arglist.Count);
                                                            for (int i = 0; i < arglist.Count; i++)
                                                            {
                                                                arr.SetValue(arglist[i], i);
                                                            }
                                                            args = new[] { arr };
                                                        }

                                                        // If neither typed lookup matched, an overload
                                                        // taking object[] is tried and receives all values
                                                        // as one array. This replaces any packed array
                                                        // prepared above.
                                                        if (mi == null)
                                                        {
                                                            mi = targetType.GetMethod(methodName, new Type[] { typeof(object[]) });
                                                            args = new object[] { argtype_args.ArgumentValues.ToArray() };
                                                        }
                                                    }
                                                    else
                                                    {
                                                        args = argtype_args.ArgumentValues.ToArray();
                                                    }
                                                    if (mi == null)
                                                    {
                                                        //Support for generic methods
                                                        if (argumentTypes.All(a => a == typeof(CLRType)))
                                                        {
                                                            //Attempt to find matching method
                                                            var gmi = CLRType.GetMethod(targetType, methodName, _options);
                                                            if (gmi != null && gmi.IsGenericMethodDefinition)
                                                            {
                                                                var nrofparams = gmi.GetGenericArguments().Count();
                                                                var nrofargs = argtype_args.ArgumentValues.Count;
                                                                // The count of generic parameters must equal the
                                                                // number of type arguments. For a definition M<T>
                                                                // called as M(A, B), 1 is not equal to 2, so a
                                                                // ScriptException is thrown instead of trying the
                                                                // later fallbacks.
                                                                if (nrofparams != nrofargs)
                                                                {
                                                                    var errorMessage = string.Format("Unknown generic method used: {0}.{1}", targetType.FullName, methodName);
                                                                    LogUtility.Error(errorMessage);
                                                                    throw new ScriptException(errorMessage, LineNo, ColumnNo);

                                                                }
                                                                var gargs = argtype_args.ArgumentValues.Select(arg => ((CLRType)arg).Type).ToArray();
                                                                mi = gmi.MakeGenericMethod(gargs.ToArray());
                                                                // The closed method is not invoked here. A
                                                                // DeferredMethodInvocation is returned instead, and
                                                                // the rule 39 branch invokes it with the next
                                                                // argument list, as in obj.M(T)(x).
                                                                evalResult = new DeferredMethodInvocation(targetobj, mi);
                                                                break;
                                                            }

                                                        }
                                                    }
                                                    // Try to find the method w/o worrying about types..
                                                    if (mi == null)
                                                    {
                                                        // This last reflection attempt looks the method up
                                                        // by name only and passes the converted arguments. A
                                                        // method found this way is rejected when its
                                                        // parameter count differs from the number of
                                                        // arguments.
                                                        mi = targetType.GetMethod(methodName);
                                                        args = targetArgArray;
                                                        if (mi != null && mi.GetParameters().Length != argtype_args.ArgumentValues.Count)
                                                        {
                                                            mi = null;
                                                        }
                                                    }
                                                    if (mi != null)
                                                    {
                                                        // When the context implements IContextCallback, the
                                                        // before and after hooks receive the receiver, the
                                                        // method name and the same args array that Invoke
                                                        // uses.
                                                        var callback = context as IContextCallback;

                                                        if (callback != null && callback.BeforeInstanceMethodInvoke != null)
                                                        {
                                                            callback.BeforeInstanceMethodInvoke(targetobj, methodName, args);
                                                        }
                                                        try
                                                        {
                                                            evalResult = mi.Invoke(targetobj, args);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            var error =
                                                                "Error invoking method {0} of expression {1} at line {2}: {3}";
                                                            // The error is logged with a one-based line number
                                                            // and then rethrown to the caller.
                                                            var errorMessage = string.Format(error, methodName,
                                                                Expression, ElementLocation.LineNr + 1, ex.Message);
                                                            LogUtility.Error(errorMessage);
                                                            throw ex;
                                                        }

                                                        // Reflection writes out and by-ref results back into
                                                        // the args array. Each out parameter, or each
                                                        // parameter whose type has an element type but is
                                                        // not an array, is copied back into the caller's
                                                        // variable. This happens only when that argument's
                                                        // element is a plain variable.
                                                        var methodArgs = mi.GetParameters();
                                                        for (var j = 0; j < methodArgs.Length; j++)
                                                        {
                                                            var paramType = methodArgs[j].ParameterType;
                                                            if (methodArgs[j].IsOut || (!paramType.IsArray && paramType.HasElementType))
                                                            {
                                                                var methodArg = argtype_args.ArgumentElements[j];
                                                                if (methodArg.IsVariable)
                                                                {
                                                                    var varName = methodArg.Expression;
                                                                    // The value copied back comes from
                                                                    // args[j], which is the
                                                                    // array that Invoke updates for by-ref parameters.
                                                                    context.BindVariable(varName, args[j]);
                                                                }
                                                            }
                                                        }

                                                        // The after hook sees evalResult and the args array
                                                        // after any by-ref values were written back.
                                                        if (callback != null && callback.OnInstanceMethodExecuted != null)
                                                        {
                                                            callback.OnInstanceMethodExecuted(targetobj, methodName, args, evalResult);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        //Is this a member property?
                                                        var fi = targetType.GetField(methodName);
                                                        if (fi != null)
                                                        {
                                                            //Is this a delegate?
                                                            var d = fi.GetValue(targetobj) as ScriptFunctionDelegate;
                                                            if (d != null)
                                                            {
                                                                evalResult = d(targetArgArray);
                                                            }
                                                            else
                                                            {
                                                                var error = string.Format("No method {0} found to invoke", methodName);
                                                                LogUtility.Error(error);
                                                                throw new ScriptException(error, LineNo, ColumnNo);
                                                            }
                                                        }
                                                        else if (registeredExtensionMethods.ContainsKey(methodName) &&
                                                                 registeredExtensionMethods[methodName].Any(
                                                                     p => targetType == p.Key || targetType.GetTypeInfo().IsSubclassOf(p.Key)))
                                                        {
                                                            //Is this an extension method?
                                                            var kvp = registeredExtensionMethods[methodName].First(
                                                                p => targetType == p.Key || targetType.GetTypeInfo().IsSubclassOf(p.Key));
                                                            var invokeargs = new List<object>() { targetobj };
                                                            invokeargs.AddRange(targetArgArray);
                                                            evalResult = kvp.Value.DynamicInvoke(invokeargs.ToArray());
                                                        }
                                                        else
                                                        {
                                                            // As a last resort, the method name is bound as a
                                                            // type name in the scope, and that type is
                                                            // instantiated from the unevaluated argument
                                                            // element. If no type binds, an "Instance method not
                                                            // found" ScriptException is thrown.
                                                            var newType = Scope.TryBindType(_scope, methodName);
                                                            if (newType != null)
                                                            {
                                                                evalResult = new CLRType(newType, _options).CreateInstance(context, _arglistElement, this);
                                                            }
                                                            else
                                                            {
                                                                var error = string.Format(
                                                                    "Instance method {0} not found in expression {1}",
                                                                    methodName, Expression);
                                                                LogUtility.Error(error);
                                                                throw new ScriptException(error, LineNo, ColumnNo);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case MemberExpression.MemberExpressionType.StaticCommand:
                                case MemberExpression.MemberExpressionType.MemberIsRegisteredScriptFunction:
                                    {
                                        // Static commands and registered script functions evaluate
                                        // their arguments here. Argument types are taken from
                                        // runtime values, with null typed as object, and are used
                                        // to select the static overload.
                                        var argList = arglistElementToken.UserObject as JavaScriptElement;
                                        var argArray = argList.Evaluate(context,null) as ArgumentList;
                                        // The cast gives null when ArgumentValues is not a
                                        // List<object>, and the loop below then throws. Argument
                                        // types are taken from each value's runtime type; a
                                        // null argument is typed as object.
                                        var args = argArray.ArgumentValues;
                                        var memberexpr = instanceExpressionToken.UserObject as MemberExpression;


                                        var targetobj = memberexpr.Evaluate(context, input);
                                        var methodName = memberexpr.MemberName;


                                        // For a static command, the callee evaluates to a Type.
                                        // For a registered script function it evaluates to a
                                        // delegate, so targetType is null and the static hooks
                                        // receive null as the type.
                                        var targetType = targetobj as Type;

                                        var argTypes = new List<Type>();
                                        foreach (var arg in args)
                                        {
                                            argTypes.Add(arg != null ? arg.GetType() : typeof(object));
                                        }

                                        MethodInfo sme = null;
                                        object target = null;
                                        if (memberexpr.ExpressionType(context) == MemberExpression.MemberExpressionType.StaticCommand)
                                        {

                                            // The static method is looked up with the runtime
                                            // argument types via GetStaticMethod, and target stays
                                            // null because the method is static.
                                            sme = targetType.GetStaticMethod(methodName, argTypes.ToArray(), false);
                                        }
                                        else if (memberexpr.ExpressionType(context) == MemberExpression.MemberExpressionType.MemberIsRegisteredScriptFunction)
                                        {
                                            // A registered function is called through its
                                            // delegate's MethodInfo, using the delegate's Target
                                            // as the instance. A delegate bound to an object
                                            // therefore runs against that object.
                                            var del = targetobj as Delegate;
                                            if (del != null)
                                            {
                                                sme = del.GetMethodInfo();
                                                target = del.Target;
                                            }
                                        }
                                        if (sme != null)
                                        {
                                            // A single array is built from the argument values and
                                            // shared by the before hook, Invoke and the after
                                            // hook.
                                            var cargs = argArray.ArgumentValues.ToArray();
                                            var callback = context as IContextCallback;
                                            if (callback != null && callback.BeforeStaticMethodInvoke != null)
                                            {
                                                callback.BeforeStaticMethodInvoke(targetType, methodName, cargs);
                                            }

                                            evalResult = sme.Invoke(target, cargs);

                                            if (callback != null && callback.OnStaticMethodExecuted != null)
                                            {
                                                callback.OnStaticMethodExecuted(targetType, methodName, cargs, evalResult);
                                            }
                                        }
                                        else
                                        {
                                            var error = string.Format("Static method {0} not found in expression {1}",
                                                methodName, Expression);
                                            LogUtility.Error(error);
                                            throw new ScriptException(error, LineNo, ColumnNo);
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                    break;
                case 39: //<method call expression> ::= RestrictableToken SimpleStartToken <argument list> CloseParenToken
                    {
                        // Rule 39 evaluates child 0 and then applies the argument list to whatever
                        // that value turns out to be.
                        var instanceExpressionToken = ntoken.Tokens[0];
                        var instance = instanceExpressionToken.UserObject as JavaScriptElement;
                        var targetinstance = instance.Evaluate(context, input);

                        // A DeferredMethodInvocation holds a closed generic method from the rule
                        // 38 generic path. Here it is invoked on its captured target with the
                        // freshly evaluated arguments.
                        if (targetinstance is DeferredMethodInvocation)
                        {
                            var dmi = targetinstance as DeferredMethodInvocation;

                            var argtype_args = ntoken.Tokens[1].UserObject as JavaScriptElement;

                            var args = _GetArgumentsFromArgListElement(context, argtype_args);
                            evalResult = dmi.Method.Invoke(dmi.Target, args);
                        }
                        else if (targetinstance is CLRType)
                        {
                            // A CLRType value is treated as a constructor call using the
                            // unevaluated argument element.
                            evalResult = (targetinstance as CLRType).CreateInstance(context, _arglistElement, this);
                        }
                        else
                        {

                            // In all remaining cases the method name comes from child 0 viewed as
                            // a MemberExpression. A deferred member invocation is unwrapped to its
                            // target before use.
                            var member = instance as MemberExpression;

                            var me = targetinstance is MemberExpression.DeferredMemberInvocation
                                ? ((MemberExpression.DeferredMemberInvocation) targetinstance).Target
                                : targetinstance;

                            if (me != null)
                            {
                                var methodName = member.MemberName;

                                var targetType = me.GetType();

                                //Check if the method has been declared with arglistElement as its opt's input. Otherwise evaluate argument elements at 'call-time'.
                                var im = targetType.GetMethod(methodName, new[] {typeof(ArgumentListElement)});
                                if (_arglistElement != null && im != null)
                                {
                                    evalResult = im.Invoke(me, new object[] {_arglistElement});
                                }
                                else
                                {
                                    //Evaluate argument list here
                                    var argtype_args = ntoken.Tokens[1].UserObject as JavaScriptElement;
                                    // The arguments are evaluated with ScriptType values converted
                                    // to their underlying type objects, in the same order as the
                                    // source arguments.
                                    var args = _GetArgumentsFromArgListElement(context, argtype_args);
                                    //Then get the argument types to get the most approriate method overload      
                                    var argTypes = args.Select(a => a != null ? a.GetType() : typeof(object)).ToArray();

                                    //Handle cases of member variables matching delegates as well as ordinary member methods
                                    var mi = targetType.GetMethod(methodName, argTypes);
                                    if (mi != null)
                                    {
                                        //Good - this is an ordinary method
                                        evalResult = mi.Invoke(me, args);
                                    }
                                    else
                                    {
                                        // A dynamic object receives the call without a HasMethod
                                        // check. Its break leaves the rule switch, so the
                                        // OnInstanceMethodExecuted hook below does not fire for
                                        // it.
                                        if (me is IDynamicObject)
                                        {
                                            evalResult = (me as IDynamicObject).InvokeMethod(methodName, args);
                                            break;
                                        }

                                        // An overload taking object[] receives every argument
                                        // packed into one array.
                                        mi = targetType.GetMethod(methodName, new[] {typeof(object[])});
                                        if (mi != null)
                                        {
                                            evalResult = mi.Invoke(me, new object[] {args});
                                        }
                                        else
                                        {
                                            // A public field holding a ScriptFunctionDelegate is
                                            // called with the evaluated arguments. A field of any
                                            // other type gives "No method" as a ScriptException.
                                            var fi = targetType.GetField(methodName);
                                            if (fi != null)
                                            {
                                                //Is this a delegate?
                                                var d = fi.GetValue(me) as ScriptFunctionDelegate;
                                                if (d != null)
                                                {
                                                    evalResult = d(args);
                                                }
                                                else
                                                {
                                                    var error = string.Format("No method {0} found to invoke",
                                                        methodName);
                                                    LogUtility.Error(error);
                                                    throw new ScriptException(error, LineNo, ColumnNo);
                                                }
                                            }
                                            else
                                            {
                                                // A public property with this name has its getter
                                                // invoked with the call's arguments as the getter's
                                                // parameters. The argument count must therefore
                                                // match the getter's parameter list.
                                                var pi = targetType.GetProperty(methodName);
                                                if (pi != null)
                                                {
                                                    //Is this a property with a delegate?                                            
                                                    var getMethod = pi.GetGetMethod();
                                                    if (getMethod != null)
                                                    {
                                                        evalResult = getMethod.Invoke(me, args);
                                                    }
                                                    else
                                                    {
                                                        var error = string.Format("No method {0} found to invoke",
                                                            methodName);
                                                        LogUtility.Error(error);
                                                        throw new ScriptException(error, LineNo, ColumnNo);
                                                    }

                                                }
                                                else
                                                {
                                                    var error = string.Format("No method {0} found to invoke",
                                                        methodName);
                                                    LogUtility.Error(error);
                                                    throw new ScriptException(error, LineNo, ColumnNo);
                                                }

                                            }

                                        }
                                    }
                                    // The after hook fires for the typed-overload, object[], field
                                    // and property paths of this branch. It does not fire for the
                                    // ArgumentListElement path above, and this branch has no
                                    // before hook.
                                    var callback = context as IContextCallback;
                                    if (callback != null && callback.OnInstanceMethodExecuted != null)
                                    {
                                        callback.OnInstanceMethodExecuted(me, methodName, args, evalResult);
                                    }
                                }
                            }
                            else
                            {
                                // A null receiver is reported as a ScriptException carrying the
                                // location, with a NullReferenceException as its inner exception.
                                var error = string.Format("Expression evaluated to null: {0}", member.Expression);
                                LogUtility.Error(error);
                                var ie = new NullReferenceException(error);
                                throw new ScriptException(error, LineNo, ColumnNo, ie);
                            }
                        }
                    }
                    break;
                default:
                    {
                        // Unknown rules in Evaluate raise a ScriptException with a
                        // NotImplementedException inside. The constructor instead throws
                        // NotImplementedException directly.
                        LogUtility.Error("MethodCallExpression used in unknown context");
                        var error = "MethodCallExpression used in unknown context";
                        var ie = new NotImplementedException(error);
                        throw new ScriptException(error, LineNo, ColumnNo, ie);
                    }
            }
            return evalResult;
        }

        /// <summary>
        /// Pairs a closed generic MethodInfo with the object it should run on. The rule 38 generic
        /// path creates it, and a rule 39 evaluation invokes it with the next argument list. Its
        /// constructor is internal, so only code in this assembly can create one.
        /// </summary>
        public class DeferredMethodInvocation
        {
            internal DeferredMethodInvocation(object target, MethodInfo method)
            {
                Target = target;
                Method = method;
            }

            public object Target { get; private set; }
            public MethodInfo Method { get; private set; }
        }

        // This creates and array of the object passed as arguments
        private static object[] _GetArgumentsFromArgListElement(IContext context, JavaScriptElement arglistElement)
        {
            // Get the argument list eval step to get variable names evaluated into values
            var argList = arglistElement.Evaluate(context, null) as ArgumentList;
            // Make sure these values are stripped of goldparser specific elements and represented by C#
            var targetArgList = new List<object>();
            // One output slot is produced per argument value, in order. A ScriptType is replaced
            // by its TypeSystemType, matching the conversion done in the rule 38 instance path.
            foreach (var arg in argList.ArgumentValues)
            {
                if (arg is ScriptType)
                {
                    targetArgList.Add(((ScriptType)arg).TypeSystemType);
                }
                else
                {
                    targetArgList.Add(arg);
                }
            }
            return targetArgList.ToArray();
        }

        //Tries to find a string expression in the text at hand, parsable by the combinator for an invokable method
        private MethodInfo FindMethodInAssemblies(IScope scope, string expression)
        {
            if (scope == null)
            {
                return null;
            }

            var methodAndType = FindClassAndMethodInExpression(expression);

            if (methodAndType.Count() > 1)
            {
                var classExpression = ModifyIfArray(methodAndType[0]);
                var containingClass = scope.VariableDeclarations.FirstOrDefault(v => v.Key.Equals(classExpression));

                if (containingClass.Value != null)
                {
                    var type = Scope.TryBindType(scope, containingClass.Value.VarTypeName);

                    if (type != null)
                    {
                        var methodInfo = type.GetMethod(methodAndType[1]);
                        if (methodInfo != null)
                        {
                            return methodInfo;
                        }
                    }

                    type = Scope.TryBindType(scope, containingClass.Value.VarTypeName.Replace("List", ""));

                    if (type != null)
                    {
                        var methodInfo = type.GetMethod(methodAndType[1]);
                        if (methodInfo != null)
                        {
                            return methodInfo;
                        }
                    }
                }
            }

            return null;
        }

        private string[] FindClassAndMethodInExpression(string expression)
        {
            var result = new string[2];

            for (int i = expression.Length - 1; i > -1; i --)
            {
                if (expression[i].Equals('.'))
                {
                    result[0] = expression.Substring(0, i);
                    result[1] = expression.Substring(i + 1);
                    return result;
                }
            }

            result[0] = expression;
            return result;
        }

        private string ModifyIfArray(string input)
        {
            return input.Split('[')[0];
        }

        private void ModifyArguments(bool[] outs, string[] argArray)
        {
            for (int i = 0; i < argArray.Count(); i++)
            {
                if (outs[i])
                {
                    argArray[i] = "out " + argArray[i];
                }
            }
        }

        public override Type ComputeType(IScope scope, Type inputType)
        {
            // Stays null only when the classification switch matches no case, because every
            // matched case either assigns it or throws.
            Type resultType = null;

            var ntoken = Token as NonterminalToken;

            switch (ntoken.Rule.Id)
            {
                case 38: //<method call expression> ::= SimpleStartToken <argument list> CloseParenToken
                    {
                        var instanceExpressionToken = ntoken.Tokens[0];
                        var instanceExpression = instanceExpressionToken.UserObject as JavaScriptElement;

                        // A MemberExpression callee is initialized in the scope before it is asked
                        // for its classification or its types.
                        if (instanceExpression is MemberExpression)
                        {
                            ((MemberExpression)instanceExpression).InitializeInScope(scope);
                        }
                        var exprType = _memberExpression.ExpressionType(scope);
                        switch (exprType)
                        {
                            case MemberExpression.MemberExpressionType.MemberIsType:
                                {
                                    var memberType = _memberExpression.MemberType(scope);
                                    throw new NotImplementedException();
                                }
                            case MemberExpression.MemberExpressionType.TargetIsType:
                                {
                                    // The target script type's TypeSystemType gives the CLR type,
                                    // and the method is resolved with the argument types inferred
                                    // from the argument element.
                                    var targetType = _memberExpression.TargetType(scope).TypeSystemType as Type;
                                    var methodInfo =
                                        _GetMethodInfo(targetType, _memberName, _arglistElement, scope, out Type[] argumentTypes);

                                    if (methodInfo != null)
                                    {
                                        resultType = methodInfo.ReturnType;
                                    }
                                    else
                                    {
                                        // On failure, the message includes the node's literal
                                        // text, and a ScriptException with the node's location is
                                        // thrown.
                                        var expression = base.ComputeLiteralValue(null);
                                        throw new ScriptException("Unable to find the target method of the expression " + expression, LineNo, ColumnNo);
                                    }
                                }
                                break;
                            case MemberExpression.MemberExpressionType.UnknownTarget:
                            case MemberExpression.MemberExpressionType.InstanceCommand:
                                {

                                    // The target's static type comes from the callee expression. A
                                    // null type means the call is treated as a global command.
                                    var targetType = instanceExpression.ComputeType(scope, null);

                                    // Is the target a global method call(targetType)?
                                    if (targetType == null)
                                    {
                                        Type[] argTypes = null;
                                        // Global commands are looked up across the scope's global
                                        // types using the argument types inferred statically.
                                        var methodInfo = _GetGlobalCommandMethod(scope, _memberName, _arglistElement, out argTypes);
                                        if (methodInfo != null)
                                        {
                                            resultType = methodInfo.ReturnType;
                                        }
                                        else
                                        {
                                            var expression = base.ComputeLiteralValue(null);
                                            throw new ScriptException("Unable to determine the target type of the expression " + expression, LineNo, ColumnNo);
                                        }
                                    } // instance method
                                    else
                                    {
                                        MethodInfo methodInfo =
                                            _GetMethodInfo(targetType, _memberName, _arglistElement, scope, out Type[] argumentTypes);

                                        if (methodInfo != null)
                                        {
                                            resultType = methodInfo.ReturnType;
                                        }
                                        else
                                        {
                                            var expression = base.ComputeLiteralValue(null);
                                            throw new ScriptException("Unable to find the target method of the expression " + expression, LineNo, ColumnNo);
                                        }
                                    }
                                }
                                break;
                            case MemberExpression.MemberExpressionType.StaticCommand:
                                {
                                    // A static command gets its type from the member's script
                                    // type. A null script type gives a ScriptException naming the
                                    // expression.
                                    var memberScriptType = _memberExpression.MemberType(scope);
                                    if (memberScriptType != null)
                                    {
                                        var targetType = memberScriptType.TypeSystemType as Type;

                                        MethodInfo methodInfo = null;

                                        Type[] types = null;
                                        methodInfo = _GetMethodInfo(targetType, _memberName, _arglistElement, scope, out types);
                                        if (methodInfo != null)
                                        {
                                            resultType = methodInfo.ReturnType;
                                        }
                                        else
                                        {
                                            var expression = base.ComputeLiteralValue(null);
                                            throw new ScriptException("Unable to find the target method of the expression " + expression, LineNo, ColumnNo);
                                        }
                                    }
                                    else
                                    {
                                        var error = string.Format("Unable to find target type of express {0}", Expression);
                                        LogUtility.Error(error);
                                        throw new ScriptException(error, LineNo, ColumnNo);
                                    }
                                }
                                break;
                    }


                }
                break;
                case 39: //<method call expression> ::= RestrictableToken SimpleStartToken <argument list> CloseParenToken
                default:
                    throw new NotImplementedException(
                      "OBBEBEX.Sigma.Scripting.JavaScript.MethodCallExpression: Parsing rule not implemented");
            }

            return resultType;
        }

        /// <summary>
        /// Infers argument types statically, using an empty array when there is no argument
        /// element. It returns the first match from scope.GlobalTypes in enumeration order, found
        /// by exact name and types. The out parameter holds the searched types whether or not a
        /// match is found.
        /// </summary>
        private MethodInfo _GetGlobalCommandMethod(IScope scope, string methodName, ArgumentListElement arglistElement, out Type[] argtypelist)
        {
            Type[] argumentTypes = null;

            if (arglistElement != null)
            {
                var argTypes = new List<Type>();
                arglistElement.GetTypeList(scope, null, argTypes);
                argumentTypes = argTypes.ToArray();
            }
            else
            {
                argumentTypes = new Type[0];
            }

            MethodInfo mi = null;
            foreach (var st in scope.GlobalTypes)
            {
                mi = st.GetMethod(methodName, argumentTypes);
                if (mi != null)
                {
                    break;
                }
            }

            argtypelist = argumentTypes;

            return mi;
        }

        /// <summary>
        /// Statically resolves a method and reports the parameter types it will be called with.
        /// </summary>
        private MethodInfo _GetMethodInfo(Type targetType, string methodName, ArgumentListElement arglistElement, IScope scope, out Type[] argumentTypes)
        {
            // A by-ref target such as Int32& is reduced to its element type, Int32, before the
            // lookup.
            if (targetType.IsByRef && targetType.HasElementType && !targetType.IsArray)
            {
                targetType = targetType.GetElementType();
            }

            Type[] argTypes = null;

            if (arglistElement != null)
            {
                var argumentTypesList = new List<Type>();
                arglistElement.GetTypeList(scope, null, argumentTypesList);
                argTypes = argumentTypesList.ToArray();
            }
            else
            {
                argTypes = new Type[0];
            }

            // Lookup order is: exact match on the inferred argument types, then match by name
            // alone, then CLRType.FindMethodInfo with the node's options.
            MethodInfo mi = targetType.GetMethod(methodName, argTypes);
            if (mi == null)
            {
                // GetMethod by name alone throws AmbiguousMatchException when the name is
                // overloaded. That exception is swallowed so that the options-aware search still
                // runs.
                try {
                    mi = targetType.GetMethod(methodName);
                } catch (System.Reflection.AmbiguousMatchException) {

                }

                if (mi == null)
                {
                    mi = CLRType.FindMethodInfo(targetType, methodName, argTypes, _options);
                }

                if (mi != null)
                {
                    // When a match is found, the reported argument types are replaced by the
                    // method's declared parameter types, so callers see the signature rather than
                    // the inferred argument types.
                    var pars = mi.GetParameters();
                    argTypes = new Type[pars.Length];

                    for (int i = 0; i < pars.Length; i++)
                    {
                        argTypes[i] = pars[i].ParameterType;
                    }
                } else if (targetType.GetTypeInfo().IsInterface) {
                    // GetMethod on an interface type does not return members declared on its base
                    // interfaces. The search therefore recurses into each inherited interface, so
                    // Add on IList<T> is found through ICollection<T>. The first interface that
                    // yields a method wins.
                    foreach (var intf in targetType.GetInterfaces()) {
                        mi = _GetMethodInfo(intf, methodName, arglistElement, scope, out argTypes);

                        if (mi != null) {
                            break;
                        }
                    }
                }
            }

            // When nothing matched, this holds the types from the last attempt. For an interface
            // that is the value written by its last recursive call.
            argumentTypes = argTypes;
            return mi;
        }
    }
}
