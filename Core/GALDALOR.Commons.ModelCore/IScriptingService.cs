namespace GALDALOR.Commons.ModelCore
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;

    /// <summary>
    /// The IScriptingService is a basic implementation of an model "execution Engine"
    /// where the setter methods of the model are invoked as a result of executing a script.
    /// </summary>
    public interface IScriptingService
    {
        /// <summary>
        /// Adds single global object.
        /// </summary>
        /// <param name="globalObject">Global object instance.</param>
        void AddGlobalObject(object globalObject);

        /// <summary>
        /// Makes the static members of the type reachable from scripts.
        /// </summary>
        void AddGlobalType(Type type);
        /// <summary>
        /// Makes the type known to scripts so that its instances can be used.
        /// </summary>
        void AddKnownType(Type type);
        /// <summary>
        /// Brings the namespace into scope for scripts.
        /// </summary>
        void AddNamespace(string name);
        
        /// <summary>
        /// Binds the variable name to the object instance.
        /// </summary>
        /// <param name="variableName">Unique variable name that refers to the value. </param>
        /// <param name="value">Value that the variable name should refer to.</param>
        void BindVariable(string variableName, object value);
        /// <summary>
        /// Binds the value as BindVariable does, but exposed through the named wrapper class.
        /// </summary>
        void BindWrappedVariable(string variableName, object value, string wrapperClassName);

        /// <summary>
        /// Unbind a variableName from being referenced.
        /// </summary>
        /// <param name="variableName">Unique name references the value.</param>
        void UnbindVariable(string variableName);

        /// <summary>
        /// Unbind all variables currently referenced by this script instance.
        /// </summary>
        void UnbindAllVariables();

        /// <summary>
        /// Gets a list of variables.
        /// </summary>
        /// <returns>Enumerable list of variables.</returns>
        IEnumerable<string> GetAllVariables();

        /// <summary>
        /// Executes the given command in the context of already existing assignments currently existing.
        /// </summary>
        /// <param name="command">Command that is to be executed.</param>
        /// <param name="beforeStatementExecute">An action to be performed before the given statement is executed. A return value can be used for skipping command execution.</param>
        /// <param name="onStatementExecuted">An action to be performed on a given statement is executed. A return value can be used for skipping remaining code execution.</param>
        object Execute(string command, Func<string, int, bool> beforeStatementExecute = null, Func<string, int, Exception, bool> onStatementExecuted = null);

        /// <summary>
        /// Gets the value of a certain variable as represented by the variableName.
        /// </summary>
        /// <param name="variableName">Variable name.</param>
        /// <returns>Object that is being referred by the variable.</returns>
        object GetValue(string variableName);

        /// <summary>
        /// Tries to get a value of type <see cref="T"/> associated with <code>variableName</code>.
        /// </summary>
        /// <param name="variableName">The variable name.</param>
        /// <typeparam name="T">The type of the object to find.</typeparam>
        /// <returns>An object associated with the given variable name, the null representation of <see cref="T"/> if no object is found or the object associated with the variable name is not supported.</returns>
        T GetValue<T>(string variableName);

        /// <summary>
        /// Checks if a certain variable exists
        /// </summary>
        /// <param name="variableName">Variable name.</param>
        /// <returns>true if variable exists, false otherwise</returns>
        bool HasVariable(string variableName);
        
        /// <summary>
        /// Makes the expression callable from scripts as an extension method under the given name.
        /// </summary>
        void RegisterExtensionMethod<T>(string methodName, Expression<T> expression);
    }
}
