/*
 * Declares the contracts a script engine works through. IContext holds variable bindings while a
 * script runs, and IScope gives the parse- and bind-time view of namespaces, types, declarations
 * and parameters. IContextDerivation nests contexts, and IExpression and IFunctionExpression are
 * parsed code that is evaluated against a context. Providers supply assemblies, files, type
 * converters and run-time types. The dynamic interfaces let types and objects that the CLR does
 * not define expose properties and methods by name. The delegates, gathered in IContextCallback,
 * are hooks around instance creation, assignments, property changes, method calls and statements.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using OBBEBEX.Sigma.Scripting.Core;

namespace OBBEBEX.Sigma.Scripting
{
    /// <summary>
    /// Variables of a running script and the scope they are bound in.
    /// </summary>
    public interface IContext
    {
        object GetValue(string varName);
        bool TryGetValue(string varName, out object value);
        bool HasVariable(string varName);
        void BindVariable(string variableName, object value);
        bool SetValueIfDefined(string varName, object value);
        void UnbindVariable(string varName);
        IEnumerable<string> VariableNames { get; }
        /// <summary>
        /// On IContext the whole list can be replaced, while IScope.UsingNamespaces has only a
        /// getter, so its callers change the existing list.
        /// </summary>
        IList<string> UsingNamespaces { get; set; }
        IContext New();
    }

    /// <summary>
    /// What a script sees at parse and bind time: using namespaces, types, declared variables,
    /// parameters and fields, and the quantity provider for numbers with units.
    /// </summary>
    public interface IScope
    {
        List<string> UsingNamespaces { get; }
        /// <summary>
        /// These setters let a host plug in the type resolver, converters, type system and quantity
        /// provider after the scope is created.
        /// </summary>
        TypeResolver TypeResolver { get; set; }
        ITypeConverterProvider TypeConverterProvider { get; set; }
        ITypeSystem TypeSystemHost { get; set; }
        IScriptableQuantityProvider QuantityProvider { get; set; }
        IList<Type> GlobalTypes { get; }
        /// <summary>
        /// This has the same name and type as IDeclaredVariableContext.VariableDeclarations, so a
        /// single object can serve both interfaces.
        /// </summary>
        IDictionary<string, Vardec> VariableDeclarations { get; }
        VarTable TypedVariableList { get; }
        Core.SortedList TypedFieldsList { get; }
        IList<Parameter> Parameters { get; }
        bool HasParameter(string name);
        int IndexOfParameter(string name);
        Type TryBindType(string typeName);
    }

    /// <summary>A context nested in an outer one, with child contexts kept under keys.</summary>
    public interface IContextDerivation
    {
        IContext OuterContext { get; }
        void RegisterDerivedContext(object key, IContext derivedContext);
        IContext GetDerivedContext(object key);
        /// <summary>
        /// Method.ExecuteInstanceMethod calls this overload with the target object to get a context
        /// in which that object is "this".
        /// </summary>
        IContext New(object self);
        IContext New(object key, object self);
    }

    public interface IDeclaredVariableContext
    {
        IDictionary<string, Vardec> VariableDeclarations { get; }
        void DeclareVariable(string variableName, string typeName);
        void DeclareVariable(Vardec var);
        void UnbindVariableDeclaration(string varName);
    }

    /// <summary>A parsed expression that can be evaluated in a context.</summary>
    public interface IExpression
    {
        string Expression { get; }
        ExpressionType ExpressionType { get; }
        void Parse(string expression);
        /// <summary>
        /// The context passed in supplies the variables that the expression reads and assigns.
        /// </summary>
        object Evaluate(IContext context);
        void RenameVariable(string varName, string newName);
    }

    /// <summary>
    /// Tells an IExpression holder which of the two kinds of code it holds.
    /// </summary>
    public enum ExpressionType
    {
        JavaScript,
        ILCode
    }

    /// <summary>A callable script function.</summary>
    public interface IFunctionExpression
    {
        string Name { get; }
        IList<FunctionArgument> FunctionArguments { get; }
        /// <summary>
        /// Arguments come first and the context second, which is the order
        /// Method.ExecuteInstanceMethod uses when it passes the call's arguments and the context
        /// built for "this".
        /// </summary>
        object Evaluate(object[] arguments, IContext context);
    }

    public interface IAssemblyProvider
    {
        IEnumerable<Assembly> GetAssemblies();
        /// <summary>
        /// Raised for each assembly that loads later, so consumers can pick up assemblies that
        /// GetAssemblies did not return when it was first enumerated.
        /// </summary>
        event Action<Assembly> AssemblyLoaded;
    }

    public interface IFileProvider
    {
        bool Exists(string path);
        System.IO.Stream OpenRead(string path);
    }

    public interface ITypeConverterProvider
    {
        System.ComponentModel.TypeConverter GetConverter(Type type);
    }

    /// <summary>A variable's declared name and type name.</summary>
    public class Vardec
    {
        /// <summary>
        /// Both properties are settable, so a declaration can be renamed or retyped in place.
        /// IDeclaredVariableContext.DeclareVariable accepts either the two strings or a ready
        /// Vardec.
        /// </summary>
        public Vardec(string varName, string varTypeName)
        {
            VarName = varName;
            VarTypeName = varTypeName;
        }

        public string VarName { get; set; }
        public string VarTypeName { get; set; }
    }

    /// <summary>
    /// The Before and On delegates come in pairs around each change, and the change ones carry both
    /// oldValue and newValue, so a handler can compare the two or restore the old value.
    /// </summary>
    public delegate void NewInstanceCreated(object instance, Type type, object[] arguments);
    /// <summary>
    /// indices holds one entry per array dimension, so an assignment to a[1, 2] passes the two
    /// indices 1 and 2.
    /// </summary>
    public delegate void BeforeArrayElementAssigned(Array array, object[] indices, object oldValue, object newValue);
    public delegate void OnArrayElementAssigned(Array array, object[] indices, object oldValue, object newValue);
    public delegate void BeforeVariableAssigned(string variableName, object oldValue, object newValue);
    public delegate void VariableAssigned(string variableName, object oldValue, object newValue);
    public delegate void BeforeInstancePropertyChanged(object instance, string propertyName, object oldValue, object newValue);
    public delegate void InstancePropertyChanged(object instance, string propertyName, object oldValue, object newValue);
    public delegate void BeforeStaticPropertyChanged(Type type, string propertyName, object oldValue, object newValue);
    public delegate void StaticPropertyChanged(Type type, string propertyName, object oldValue, object newValue);
    public delegate void BeforeInstanceMethodExecute(object instance, string methodName, object[] arguments);
    public delegate void InstanceMethodExecuted(object instance, string methodName, object[] arguments, object result);
    public delegate void BeforeStaticMethodExecute(Type type, string methodName, object[] arguments);
    public delegate void StaticMethodExecuted(Type type, string methodName, object[] arguments, object result);
    /// <summary>Return false to skip the statement.</summary>
    public delegate bool BeforeStatementExecute(string statement, int lineNo);
    /// <summary>Return false to stop after the statement; with an exception, true goes on past it.</summary>
    public delegate bool OnStatementExecuted(string statement, int lineNo, Exception exception);

    /// <summary>The hooks a context calls around assignments, calls and statements.</summary>
    public interface IContextCallback
    {
        /// <summary>
        /// A single switch over all the hooks below, so handlers can stay assigned while this is
        /// turned off.
        /// </summary>
        bool CallbacksActivated { get; set; }
        NewInstanceCreated OnNewInstanceCreated { get; set; }
        BeforeArrayElementAssigned BeforeArrayElementAssigned { get; set; }
        OnArrayElementAssigned OnArrayElementAssigned { get; set; }
        BeforeVariableAssigned BeforeVariableAssign { get; set; }
        VariableAssigned OnVariableAssigned { get; set; }
        BeforeInstancePropertyChanged BeforeInstancePropertyChanged { get; set; }
        InstancePropertyChanged OnInstancePropertyChanged { get; set; }
        BeforeStaticPropertyChanged BeforeStaticPropertyChanged { get; set; }
        StaticPropertyChanged OnStaticPropertyChanged { get; set; }
        BeforeInstanceMethodExecute BeforeInstanceMethodInvoke { get; set; }
        InstanceMethodExecuted OnInstanceMethodExecuted { get; set; }
        BeforeStaticMethodExecute BeforeStaticMethodInvoke { get; set; }
        StaticMethodExecuted OnStaticMethodExecuted { get; set; }
        BeforeStatementExecute BeforeStatementExecute { get; set; }
        OnStatementExecuted OnStatementExecuted { get; set; }
    }

    /// <summary>A type defined at run time (by a script or a host), not by the CLR.</summary>
    public interface IDynamicType
    {
        string Name { get; }
        bool HasProperty(string name);
        /// <summary>
        /// Arguments arrive as an object array, as for a constructor call. The instance's
        /// properties are then read and written by name through IDynamicTypeInstance, whose Type
        /// refers back here.
        /// </summary>
        object CreateInstance(object[] arguments);
    }

    public interface IDynamicTypeInstance
    {
        IDynamicType Type { get; }
        object GetProperty(string name);
        void SetProperty(string name, object value);
    }

    /// <summary>
    /// Unlike IDynamicTypeInstance, this has no type and also exposes methods. HasProperty and
    /// HasMethod let a caller check a name before calling GetProperty or InvokeMethod.
    /// </summary>
    public interface IDynamicObject
    {
        bool HasProperty(string name);
        object GetProperty(string name);
        void SetProperty(string name, object value);
        bool HasMethod(string name);
        object InvokeMethod(string name, object[] arguments);
    }

    /// <summary>Marks a type as one scripts use; IsVisibleToAutocompletion lets name completion offer it.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Struct, Inherited = true)]
    public class ScriptableTypeAttribute : Attribute
    {
        /// <summary>
        /// Set it inside the attribute, as in ScriptableType(IsVisibleToAutocompletion = true).
        /// When left unset, it is false.
        /// </summary>
        public bool IsVisibleToAutocompletion { get; set; }
    }

    /// <summary>A host that provides dynamic types to scripts.</summary>
    public interface ITypeSystem
    {
        /// <summary>
        /// Looks up a run-time type by name. IScope exposes such a host through TypeSystemHost.
        /// </summary>
        IDynamicType FindType(string name);
    }
}
