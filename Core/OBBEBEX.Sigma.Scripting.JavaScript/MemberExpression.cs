/*
 * Reads and writes a bare script name or a dotted member access on live objects through
 * reflection. The constructor takes either one primary child, which is a bare name, or a target
 * element plus the name after the dot. Evaluate first tries to bind the whole dotted text to a
 * type through the current scope. Failing that, it evaluates the target and reads a property, then
 * a field, and otherwise returns a DeferredMemberInvocation for a later call. A target that yields
 * only a type routes the read to static members. Assign resolves the target the same way and
 * raises the context's before and after callbacks around property writes.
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
    /// A name ("a"), or a member of a target ("a.b", "f().b"). A dotted chain of names that binds
    /// to a type ("System.Math", "System.Math.PI") is resolved through the scope.
    /// </summary>
    public class MemberExpression : JavaScriptElement
    {
        /// <summary>
        /// ExpressionType in this class returns every value here except StaticCommand.
        /// </summary>
        public enum MemberExpressionType
        {
            UnknownTarget,
            InstanceCommand,
            StaticCommand,
            TargetIsType,
            MemberIsType,
            /// <summary>
            /// Chosen only when a bare name is a context variable whose value is a Delegate.
            /// </summary>
            MemberIsRegisteredScriptFunction
        }

        /// <summary>A member read from its target that is no property or field: a method to call.</summary>
        public class DeferredMemberInvocation
        {
            /// <summary>
            /// Target is null and TargetType is set when _GetStatic builds this for a static
            /// member. An instance member has a target and a null TargetType.
            /// </summary>
            public DeferredMemberInvocation(object target, string memberName, Type targetType = null)
            {
                Target = target;
                MemberName = memberName;
                TargetType = targetType;
            }

            public object Target { get; private set; }
            public string MemberName { get; private set; }
            /// <summary>Set for a static member of a type.</summary>
            public Type TargetType { get; private set; }
        }

        /// <summary>
        /// Not readonly because InitializeInScope replaces it. _Bind and GlobalTypes always use the
        /// current scope.
        /// </summary>
        private IScope _scope;
        private readonly JavaScriptExpression.ScriptOptions _options;
        private readonly PrimaryExpression _primary;

        public MemberExpression(Token token, JavaScriptExpression.ScriptOptions options, IScope scope, IEnumerable<object> globalObjects) : base(token)
        {
            _options = options;
            _scope = scope;
            GlobalObjects = globalObjects;
            // The token is treated as a reduction. One child means a bare name; otherwise child 0
            // is the target and child 2 is the member name after the dot.
            var nt = token as NonterminalToken;
            if (nt.Tokens.Length == 1)
            {
                _primary = nt.Tokens[0].UserObject as PrimaryExpression;
                // A bare name also fills MemberName, so every later lookup can use MemberName in
                // both shapes.
                MemberName = _primary.Variable.VarName;
            }
            else
            {
                Target = nt.Tokens[0].UserObject as JavaScriptElement;
                MemberName = nt.Tokens[2].Text;
            }
        }

        public bool IsPrimary => _primary != null;
        public JavaScriptElement Target { get; private set; }
        public string MemberName { get; private set; }
        public IEnumerable<object> GlobalObjects { get; private set; }
        public IEnumerable<Type> GlobalTypes => _scope?.GlobalTypes;

        public void InitializeInScope(IScope scope)
        {
            _scope = scope;
        }

        public MemberExpressionType ExpressionType(IContext context)
        {
            // A bare name that is a variable is classified before any type binding, so a variable
            // shadows a type of the same name.
            if (IsPrimary && context.HasVariable(MemberName))
                return context.GetValue(MemberName) is Delegate ? MemberExpressionType.MemberIsRegisteredScriptFunction : MemberExpressionType.UnknownTarget;
            return _ExpressionType(_IsNameChain(context.HasVariable));
        }

        /// <summary>The kind of expression as far as the scope's declared variables tell.</summary>
        public MemberExpressionType ExpressionType(IScope scope) =>
            _ExpressionType(_IsNameChain(n => scope.TypedVariableList.HasVariable(n) || scope.VariableDeclarations.ContainsKey(n)));

        /// <summary>
        /// For "System.Math.PI" that is a name chain, the result is MemberIsType if the full text
        /// binds. It is TargetIsType if only "System.Math" binds. Anything that is not a chain or
        /// does not bind is an InstanceCommand.
        /// </summary>
        private MemberExpressionType _ExpressionType(bool isNameChain)
        {
            if (IsPrimary)
                return isNameChain && _Bind(MemberName) != null ? MemberExpressionType.MemberIsType : MemberExpressionType.UnknownTarget;
            if (isNameChain)
            {
                if (_Bind(Expression) != null)
                    return MemberExpressionType.MemberIsType;
                if (_Bind(Target.Expression) != null)
                    return MemberExpressionType.TargetIsType;
            }
            return MemberExpressionType.InstanceCommand;
        }

        /// <summary>
        /// Null when the text does not bind to a type. The IContext overloads bind with the stored
        /// scope, the IScope overloads with the one given.
        /// </summary>
        public ScriptType MemberType(IContext context) => _ScriptType(_Bind(Expression));

        public ScriptType MemberType(IScope scope) => _ScriptType(Scope.TryBindType(scope, Expression));

        public ScriptType TargetType(IContext context) => _ScriptType(_Bind(Target?.Expression));

        public ScriptType TargetType(IScope scope) => _ScriptType(Scope.TryBindType(scope, Target?.Expression));

        public override object Evaluate(IContext context, object input)
        {
            object target;
            if (IsPrimary)
            {
                // A name that is no variable may be a member of a global object ("Workspace", "Reference").
                target = context.HasVariable(MemberName) ? null : _GlobalObject(MemberName);
                if (target == null)
                    return _primary.Evaluate(context, input);
            }
            else
            {
                // A chain whose whole text binds, such as "System.Math", yields a CLRType wrapper
                // instead of a value.
                if (_IsNameChain(context.HasVariable))
                {
                    var type = _Bind(Expression);
                    if (type != null)
                        return new CLRType(type, _options);
                }
                target = _EvaluateTarget(context, input, out var targetType);
                // _EvaluateTarget throws when both the target and its type are null, so a null
                // target here always comes with a type.
                if (target == null)
                    return _GetStatic(targetType);
            }
            // Properties of a dynamic object win over any CLR member with the same name.
            if (target is IDynamicObject d && d.HasProperty(MemberName))
                return d.GetProperty(MemberName);
            var runtimeType = target.GetType();
            var property = runtimeType.GetProperty(MemberName, _options);
            // Indexers and write-only properties are skipped, so they fall through to the field
            // lookup and then to a deferred invocation.
            if (property != null && property.GetMethod != null && property.GetIndexParameters().Length == 0)
                return property.GetValue(target);
            var field = runtimeType.GetField(MemberName, _options);
            if (field != null)
                return field.GetValue(target);
            // For example "list.Add" gives a deferred invocation that the caller later invokes
            // with arguments.
            return new DeferredMemberInvocation(target, MemberName);
        }

        public override void Assign(IContext context, object input)
        {
            if (IsPrimary)
            {
                _primary.Assign(context, input);
                return;
            }
            var target = _EvaluateTarget(context, null, out var targetType);
            var callback = context as IContextCallback;
            // Dynamic properties are set without raising any callbacks.
            if (target is IDynamicObject d)
            {
                d.SetProperty(MemberName, input);
                return;
            }
            // An instance target uses its runtime type; a null target uses the static type that
            // _EvaluateTarget bound.
            var type = target?.GetType() ?? targetType;
            var property = target == null ? type.GetStaticProperty(MemberName, _options) : type.GetProperty(MemberName, _options);
            if (property != null && property.SetMethod != null)
            {
                // The value is converted before the callbacks, so they see the converted value.
                // The old value is null when the property has no getter.
                var value = _Convert(input, property.PropertyType);
                var old = property.GetMethod != null ? property.GetValue(target) : null;
                // The callback is null when the context does not implement IContextCallback; then
                // no notifications are sent.
                if (target != null)
                    callback?.BeforeInstancePropertyChanged?.Invoke(target, MemberName, old, value);
                else
                    callback?.BeforeStaticPropertyChanged?.Invoke(type, MemberName, old, value);
                property.SetValue(target, value);
                if (target != null)
                    callback?.OnInstancePropertyChanged?.Invoke(target, MemberName, old, value);
                else
                    callback?.OnStaticPropertyChanged?.Invoke(type, MemberName, old, value);
                return;
            }
            // A property without a setter also reaches this field lookup.
            var field = target == null ? type.GetStaticField(MemberName, _options) : type.GetField(MemberName, _options);
            if (field == null)
                throw new ScriptException($"Member {MemberName} of type {type.Name} can not be assigned. Line {LineNo}, column {ColumnNo}", LineNo, ColumnNo);
            field.SetValue(target, _Convert(input, field.FieldType));
        }

        public override void CollectVariables(IList<string> variableList)
        {
            // Only the target is searched for variables, because the name after the dot is a
            // member and not a variable.
            if (IsPrimary)
                _primary.CollectVariables(variableList);
            else
                Target.CollectVariables(variableList);
        }

        /// <summary>The target object; null with targetType set for a static member of a type.</summary>
        private object _EvaluateTarget(IContext context, object input, out Type targetType)
        {
            targetType = null;
            // A chain whose target binds to a type is not evaluated, so a namespace or type name
            // is never looked up as a variable.
            if (_IsNameChain(context.HasVariable))
                targetType = _Bind(Target.Expression);
            object target = targetType == null ? Target.Evaluate(context, input) : null;
            // An inner expression that produced a CLRType becomes a static access on that type.
            if (target is CLRType clr)
            {
                targetType = clr.Type;
                target = null;
            }
            // A method reference used as a target, as in "a.f.b", is rejected. So is a null with
            // no type. The error is logged and then thrown with the one-based position.
            if (target is DeferredMemberInvocation || target == null && targetType == null)
            {
                var msg = $"Expression {Target.Expression} evaluates to null or is incomplete. Line {LineNo}, column {ColumnNo}";
                LogUtility.Error(msg);
                throw new ScriptException(msg, LineNo, ColumnNo);
            }
            return target;
        }

        private object _GetStatic(Type type)
        {
            // A property is tried before a field. If neither exists, the result is a deferred
            // static call with a null target.
            var property = type.GetStaticProperty(MemberName, _options);
            if (property != null)
                return property.GetValue(null);
            var field = type.GetStaticField(MemberName, _options);
            if (field != null)
                return field.GetValue(null);
            return new DeferredMemberInvocation(null, MemberName, type);
        }

        /// <summary>True for "a.b.c" whose first name is no variable nor member of a global object (a namespace or a type).</summary>
        private bool _IsNameChain(Func<string, bool> isVariable)
        {
            // Walks the Target links down to the leftmost element, for example "System" in
            // "System.Math.PI". A root that is not a MemberExpression, as in "f().b", gives false.
            JavaScriptElement e = this;
            while (e is MemberExpression m && !m.IsPrimary)
                e = m.Target;
            return e is MemberExpression root && !isVariable(root.MemberName) && _GlobalObject(root.MemberName) == null;
        }

        /// <summary>The first global object with a public instance member of this name.</summary>
        private object _GlobalObject(string name) =>
            GlobalObjects?.FirstOrDefault(o => o.GetType().GetMember(name, BindingFlags.Instance | BindingFlags.Public).Length > 0);

        private Type _Bind(string typeName) => Scope.TryBindType(_scope, typeName);

        private ScriptType _ScriptType(Type type) => type == null ? null : new CLRType(type, _options);

        /// <summary>
        /// A null value, or one already assignable to the type, is returned unchanged. Otherwise a
        /// public op_Implicit on the type that takes the value's runtime type is used. The last
        /// fallback is ChangeType with invariant culture, so "2.5" becomes 2.5 for a double.
        /// </summary>
        private static object _Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            var implicitOp = type.GetRuntimeMethod("op_Implicit", new[] { value.GetType() });
            if (implicitOp != null)
                return implicitOp.Invoke(null, new[] { value });
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
