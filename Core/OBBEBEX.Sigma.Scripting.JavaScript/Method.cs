/*
 * Keeps named script methods in a collection keyed by name. Each method has a name and a return
 * type, plus either a function expression or a parsed body element. Method is partial, and
 * InstanceMethodBody hands out ExecuteInstanceMethod as a DynamicClassMethod delegate.
 * CompiledMethod builds a method from an argument list, a body element and a scope instead of a
 * function expression.
 */
using System;
using System.Collections.Generic;

using OBBEBEX.Sigma.Scripting.Core;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    public delegate object DynamicClassMethod(object self, params object[] arguments);

    public class MethodCollection : System.Collections.ObjectModel.KeyedCollection<string, Method>
    {
        protected override string GetKeyForItem(Method item)
        {
            return item.Name;
        }

        /// <summary>
        /// Adds to and returns the same collection, so c += m changes c itself; a duplicate name
        /// makes Add throw, as it does in any KeyedCollection.
        /// </summary>
        public static MethodCollection operator +(MethodCollection c, Method p)
        {
            c.Add(p);
            return c;
        }

        public bool ContainsKey(string methodName)
        {
            // KeyedCollection creates its lookup dictionary only when the first item is added, so
            // an empty collection has a null Dictionary, and this check returns false instead of
            // failing.
            if (Dictionary == null)
            {
                return false;
            }
            return Dictionary.ContainsKey(methodName);
        }
    }


    public partial class Method
    {
        private string _name { get; set; }
        private Type _type { get; set; }

        private JavaScriptElement _bodyElement;
        private IFunctionExpression _expression;

        public bool IsPublic { get; set; }

        public IEnumerable<string> UsingNamespaces { get; set; }

        protected Method()
        {
            IsPublic = false;
        }

        public Method(Type type, string name, IFunctionExpression functionExpression)
        {
            this._name = name;
            this._type = type;
            this._expression = functionExpression;

            IsPublic = false;
        }

        /// <summary>
        /// The return type defaults to object.
        /// </summary>
        public Method(string name, IFunctionExpression functionExpression)
            : this(typeof(object), name, functionExpression)
        { }

        public string Name
        {
            get
            {
                return _name;
            }
            protected set
            {
                _name = value;
            }
        }

        public Type ReturnType
        {
            get
            {
                return _type;
            }
            protected set
            {
                _type = value;
            }
        }

        public JavaScriptElement BodyElement
        {
            get
            {
                return _bodyElement;
            }
            protected set
            {
                _bodyElement = value;
            }
        }

        internal DynamicClassMethod InstanceMethodBody
        {
            get
            {
                return ExecuteInstanceMethod;
            }
        }

        public Class Class { get; internal set; }
    }

    public class CompiledMethod : Method
    {
        private ArgumentListElement _arglistElement;

        /// <summary>
        /// Uses the protected parameterless base constructor and fills in the name, return type and
        /// body through the protected setters, so no function expression is set.
        /// </summary>
        public CompiledMethod(Type type, string name, ArgumentListElement argumentListElement, JavaScriptElement body, IScope scope)
        {
            _scope = scope;

            Name = name;
            ReturnType = type;

            BodyElement = body;
            _arglistElement = argumentListElement;

            IsPublic = false;
        }

        private IScope _scope;

        public override void InitializeType(Type type)
        {

        }
    }
}
