/*
 * Keeps a process-wide map from an interface type to one shared implementation instance, filled by
 * ImplementsAttribute and read through DependencyService.Current.
 */
using System;

namespace OBBEBEX.Sigma.Scripting
{
    public class DependencyService
    {
        static DependencyService()
        {
            Current = new DependencyService();
        }

        public static DependencyService Current { get; private set; }

        private readonly System.Collections.Concurrent.ConcurrentDictionary<Type, object> dependencyMap;

        public DependencyService()
        {
            dependencyMap = new System.Collections.Concurrent.ConcurrentDictionary<Type, object>();
        }

        public void Register(Type interfaceType, Type implementationType)
        {
            // The implementation is created here, once per registration, with its parameterless
            // constructor; registering the same interface again replaces the stored instance.
            dependencyMap[interfaceType] = Activator.CreateInstance(implementationType);
        }

        public object GetDependency(Type interfaceType)
        {
            if (!dependencyMap.ContainsKey(interfaceType))
                return null;

            return dependencyMap[interfaceType];
        }

        public T GetDependency<T>()
        {
            // For an unregistered reference type this gives null; for an unregistered value type
            // the cast of null throws.
            return (T)GetDependency(typeof(T));
        }
    }

    [AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
    public class ImplementsAttribute : Attribute
    {
        /// <summary>
        /// Runs when the attribute is instantiated, which .NET does each time the assembly's custom
        /// attributes are read through reflection, so registration happens then rather than at
        /// load.
        /// </summary>
        public ImplementsAttribute(Type interfaceType, Type implementationType)
        {
            DependencyService.Current.Register(interfaceType, implementationType);
        }
    }
}
