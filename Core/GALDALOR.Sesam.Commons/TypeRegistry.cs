namespace GALDALOR.Sesam.Commons
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Singleton registry of instances by type.
    /// </summary>
    public class TypeRegistry
    {
        /// <summary>
        /// The current registry.
        /// </summary>
        public static readonly TypeRegistry Current = new TypeRegistry();

        /// <summary>
        /// Keys are the static type argument given to Register, not the runtime type of the
        /// instance, so an object registered as a class is not found through its interface.
        /// </summary>
        private readonly IDictionary<Type, Object> registry;

        /// <summary>
        /// Initializes a new instance of the <see cref="TypeRegistry"/> class.
        /// </summary>
        public TypeRegistry()
        {
            // Plain Dictionary with no locking, so concurrent Register and Get calls on the shared
            // Current instance need outside synchronization.
            registry = new Dictionary<Type, object>();
        }

        /// <summary>
        /// Returns the instance associated to the type T.
        /// </summary>
        /// <typeparam name="T">
        /// The interface type.
        /// </typeparam>
        /// <returns>
        /// The requested instance or <c>null</c>.
        /// </returns>
        public T Get<T>()
        {
            Type type = typeof(T);
            if (registry.ContainsKey(type))
            {
                // The stored value may be null if null was registered, so a null result does not
                // mean the type is absent; Contains tells the two apart.
                return (T)registry[type];
            }
            // For a value type T this returns its default, such as 0, rather than null.
            return default(T);
        }

        /// <summary>
        /// Register an instance for an interface T.
        /// </summary>
        /// <typeparam name="T">
        /// The interface type.
        /// </typeparam>
        /// <param name="o">
        /// The instance to register.
        /// </param>
        public void Register<T>(T o)
        {
            Type type = typeof(T);
            // Registering the same T twice replaces the earlier instance instead of throwing, so
            // the last registration wins.
            if (registry.ContainsKey(type))
            {
                registry[type] = o;
            }
            else
            {
                registry.Add(type, o);
            }
        }

        /// <summary>
        /// Check weither the registry contains an instance associated to type T.
        /// </summary>
        /// <typeparam name="T">
        /// The type being checked.
        /// </typeparam>
        /// <returns>
        /// <c>true</c> if the registry contains an instance for the type T, otherwise <c>false</c>.
        /// </returns>
        public bool Contains<T>()
        {
            return Contains(typeof(T));
        }

        /// <summary>
        /// Check weither the registry contains an instance associated to a give type.
        /// </summary>
        /// <param name="type">
        /// The type being checked.
        /// </param>
        /// <returns>
        /// <c>true</c> if the registry contains an instance for the given type, otherwise <c>false</c>.
        /// </returns>
        public bool Contains(Type type)
        {
            return registry.ContainsKey(type);
        }

        /// <summary>
        /// Clears the type registry.
        /// </summary>
        public void ClearRegistry()
        {
            registry.Clear();
        }
    }
}
