using System;
using System.Reflection;
using static OBBEBEX.Sigma.Scripting.JavaScript.MemberExpression;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    /// <summary>
    /// Provides a setup for classes that are exposed to the scripting environment.
    /// </summary>
    public abstract class ScriptType
    {
        /// <summary>
        /// This method is the creating factory for its own instances
        /// </summary>
        public abstract object CreateInstance(IContext context, ArgumentListElement arglistElement, JavaScriptElement invokingElement);

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        public abstract object CreateInstance(IContext context, JavaScriptElement invokingElement);
        
        /// <summary>
        /// Invokes the static method with the given name.
        /// </summary>
        /// <param name="memberName">The name of the method to invoke.</param>
        public abstract object InvokeStaticMethod(string memberName, IContext context, ArgumentListElement arglistElement);

        /// <summary>
        /// States whether this instance contains the public property given.
        /// </summary>
        /// <param name="propName">Name of the property</param>
        /// <returns>True if the property exists, otherwise false.</returns>
        public abstract bool HasProperty(string propName);

        /// <summary>
        /// Gets the value of the property.
        /// </summary>
        /// <param name="propName">Name of the property.</param>
        public abstract object GetPropertyValue(string propName);

        /// <summary>
        /// Sets the value of the property.
        /// </summary>
        /// <param name="propName">Name of the property</param>
        /// <param name="propValue">Value of the property.</param>
        public abstract void SetPropertyValue(string propName, object propValue, IContext context);

        /// <summary>
        /// Gets the type of the Type type.
        /// </summary>
        /// <value>
        /// The type of the Type type.
        /// </value>
        public abstract Type TypeOfType { get; }
        
        /// <summary>
        /// Gets the "backing type" of this script type
        /// </summary>
        public abstract object TypeSystemType { get; }

        /// <summary>
        /// Gets the property or field members with the given name.
        /// </summary>
        public abstract MemberInfo[] GetPropertyOrFieldInfo(string name, IScope scope);

        /// <summary>
        /// Gets the name of the type
        /// </summary>
        public abstract string Name { get; }

    }
}
