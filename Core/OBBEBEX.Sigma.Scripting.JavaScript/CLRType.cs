/*
 * Adapts types to the script's type model. CLRType wraps a System.Type. It evaluates the script
 * arguments and replaces any script type among them by its underlying type object. It then picks a
 * constructor or static method by the arguments' runtime types, converts each argument to its
 * parameter's type, and invokes it through reflection, with context callbacks around the call.
 * DynamicType forwards construction and property tests to a host IDynamicType and refuses static
 * member access. The static helpers look up methods by name and argument types, optionally under
 * JavaScript member-name conventions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using OBBEBEX.Sigma.Scripting.Core;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    /// <summary>A CLR type named in a script: constructs instances and calls static members.</summary>
    public class CLRType : ScriptType
    {
        /// <summary>
        /// May be null; InvokeStaticMethod and the static method lookups then pass false for
        /// JavaScript member-name conventions.
        /// </summary>
        private readonly JavaScriptExpression.ScriptOptions _options;

        public CLRType(Type type, JavaScriptExpression.ScriptOptions options = null)
        {
            Type = type;
            _options = options;
        }

        public Type Type { get; private set; }

        public override Type TypeOfType => Type;
        public override object TypeSystemType => Type;
        public override string Name => Type.Name;

        public override object CreateInstance(IContext context, JavaScriptElement invokingElement) =>
            CreateInstance(context, null, invokingElement);

        public override object CreateInstance(IContext context, ArgumentListElement arglistElement, JavaScriptElement invokingElement)
        {
            var args = _Arguments(context, arglistElement);
            // A null argument has no runtime type and is matched as object. For example, new T(1,
            // null) looks for a public constructor taking (Int32, Object).
            var ctor = Type.GetConstructor(args.Select(a => a?.GetType() ?? typeof(object)).ToArray());
            object instance;
            // If no matching constructor is found, a value type called with no arguments still
            // gets its default instance from Activator; anything else is logged and thrown as a
            // script error.
            if (ctor != null)
                instance = ctor.Invoke(_Convert(args, ctor.GetParameters()));
            else if (args.Length == 0 && Type.IsValueType)
                instance = Activator.CreateInstance(Type);
            else
            {
                var msg = $"No constructor of {Type.FullName} takes the arguments of {invokingElement?.Expression}. Line {invokingElement?.LineNo}, column {invokingElement?.ColumnNo}";
                LogUtility.Error(msg);
                throw new ScriptException(msg, invokingElement?.LineNo ?? 0, invokingElement?.ColumnNo ?? 0);
            }
            (context as IContextCallback)?.OnNewInstanceCreated?.Invoke(instance, Type, args);
            return instance;
        }

        public override object InvokeStaticMethod(string memberName, IContext context, ArgumentListElement arglistElement)
        {
            var args = _Arguments(context, arglistElement);
            // Overloads are chosen by the same runtime-type rule as constructors, with null
            // matched as object.
            var method = Type.GetStaticMethod(memberName, args.Select(a => a?.GetType() ?? typeof(object)).ToArray(),
                _options != null && _options.AcceptJavaScriptMemberNameConventions);
            if (method == null)
            {
                var msg = $"Static method {memberName} of {Type.FullName} not found for the arguments given";
                LogUtility.Error(msg);
                throw new ScriptException(msg, arglistElement?.LineNo ?? 0, arglistElement?.ColumnNo ?? 0);
            }
            var callback = context as IContextCallback;
            // The before and after callbacks bracket the reflective call. If the invoked method
            // throws, the after callback is not reached.
            callback?.BeforeStaticMethodInvoke?.Invoke(Type, memberName, args);
            var result = method.Invoke(null, _Convert(args, method.GetParameters()));
            callback?.OnStaticMethodExecuted?.Invoke(Type, memberName, args, result);
            return result;
        }

        public override bool HasProperty(string propName) =>
            Type.GetStaticProperty(propName, _options) != null || Type.GetStaticField(propName, _options) != null;

        /// <summary>
        /// A property whose value is null falls through to a static field of the same name.
        /// </summary>
        public override object GetPropertyValue(string propName) =>
            Type.GetStaticProperty(propName, _options)?.GetValue(null) ?? Type.GetStaticField(propName, _options)?.GetValue(null);

        public override void SetPropertyValue(string propName, object propValue, IContext context)
        {
            // A property wins over a field of the same name. If neither exists, the call does
            // nothing.
            var property = Type.GetStaticProperty(propName, _options);
            if (property != null)
                property.SetValue(null, propValue);
            else
                Type.GetStaticField(propName, _options)?.SetValue(null, propValue);
        }

        public override MemberInfo[] GetPropertyOrFieldInfo(string name, IScope scope) =>
            Type.GetMembers(name).Where(m => m is PropertyInfo || m is FieldInfo).ToArray();

        public static MethodInfo GetMethod(Type type, string methodName, Type[] argumentTypes, JavaScriptExpression.ScriptOptions options) =>
            type.GetMethod(methodName, argumentTypes, ArgumentBindingFlags.None, options != null && options.AcceptJavaScriptMemberNameConventions);

        /// <summary>An instance method, else a static one, that takes the argument types.</summary>
        public static MethodInfo FindMethodInfo(Type type, string methodName, Type[] argumentTypes, JavaScriptExpression.ScriptOptions options) =>
            GetMethod(type, methodName, argumentTypes, options)
            ?? type.GetStaticMethod(methodName, argumentTypes, options != null && options.AcceptJavaScriptMemberNameConventions);

        public static MethodInfo GetMethod(Type type, string methodName, JavaScriptExpression.ScriptOptions options) =>
            type.GetMethod(methodName, options != null && options.AcceptJavaScriptMemberNameConventions);

        public override string ToString() => Type.FullName;

        /// <summary>Converts each argument to its parameter's type (an int for a double, implicit operators).</summary>
        private static object[] _Convert(object[] args, ParameterInfo[] parameters)
        {
            var converted = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                // The parameters are indexed by argument position, so this relies on the method
                // having been chosen for exactly these arguments.
                var type = parameters[i].ParameterType;
                var value = args[i];
                // Searches the parameter type for a public op_Implicit taking exactly the value's
                // runtime type.
                var implicitOp = value == null ? null : type.GetRuntimeMethod("op_Implicit", new[] { value.GetType() });
                // The order is: null or an already assignable value passes unchanged, then an
                // implicit operator, then Convert.ChangeType with the invariant culture. For
                // example, int 3 for a double parameter becomes 3.0, and a value the conversion
                // cannot handle throws.
                converted[i] = value == null || type.IsInstanceOfType(value) ? value
                    : implicitOp != null ? implicitOp.Invoke(null, new[] { value })
                    : Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            return converted;
        }

        private static object[] _Arguments(IContext context, ArgumentListElement arglistElement)
        {
            if (arglistElement == null)
                return new object[0];
            var list = (ArgumentList)arglistElement.Evaluate(context, null);
            // A type named in a script is passed as its type-system object (a System.Type for a
            // CLRType), so it can bind to a Type parameter.
            return list.ArgumentValues.Select(a => a is ScriptType s ? s.TypeSystemType : a).ToArray();
        }
    }

    /// <summary>A type of the host's type system (IDynamicType) named in a script.</summary>
    public class DynamicType : ScriptType
    {
        private readonly IDynamicType _type;

        public DynamicType(IDynamicType type)
        {
            _type = type;
        }

        /// <summary>
        /// Null because no CLR Type stands behind a host type; TypeSystemType carries the host
        /// object instead.
        /// </summary>
        public override Type TypeOfType => null;
        public override object TypeSystemType => _type;
        public override string Name => _type.Name;

        public override object CreateInstance(IContext context, JavaScriptElement invokingElement) =>
            _type.CreateInstance(new object[0]);

        /// <summary>
        /// With no argument list an empty array is passed; otherwise the evaluated values are
        /// passed without the conversion CLRType applies.
        /// </summary>
        public override object CreateInstance(IContext context, ArgumentListElement arglistElement, JavaScriptElement invokingElement) =>
            _type.CreateInstance(arglistElement == null ? new object[0] : ((ArgumentList)arglistElement.Evaluate(context, null)).ArgumentValues.ToArray());

        /// <summary>
        /// Host types have no static methods or static properties here, so these calls always
        /// throw, while HasProperty still asks the host.
        /// </summary>
        public override object InvokeStaticMethod(string memberName, IContext context, ArgumentListElement arglistElement) =>
            throw new ScriptException($"Type {Name} has no static method {memberName}");

        public override bool HasProperty(string propName) => _type.HasProperty(propName);

        public override object GetPropertyValue(string propName) =>
            throw new ScriptException($"Type {Name} has no static property {propName}");

        public override void SetPropertyValue(string propName, object propValue, IContext context) =>
            throw new ScriptException($"Type {Name} has no static property {propName}");

        public override MemberInfo[] GetPropertyOrFieldInfo(string name, IScope scope) => new MemberInfo[0];
    }
}
