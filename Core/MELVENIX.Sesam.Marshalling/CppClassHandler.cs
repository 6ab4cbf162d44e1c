using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Marshalling
{
    /// <summary>
    /// Per wrapper type: how a native handle becomes a managed wrapper and back, the downcasts to
    /// derived wrappers registered by their static constructors, and the upcast that fills a
    /// wrapper's base handles. One wrapper is kept per native handle.
    /// </summary>
    public static class CppClassHandler<T> where T : class
    {
        private static Func<long, T> constructorFromHandle;
        private static Func<T, long> handleGetter;
        private static Func<T, long, bool> upcasting;
        private static readonly List<Func<long, bool, T>> downcasts = new List<Func<long, bool, T>>();
        private static readonly Dictionary<long, WeakReference<T>> instances = new Dictionary<long, WeakReference<T>>();

        public static void RegisterConstructorFromHandle(Func<long, T> constructor) => constructorFromHandle = constructor;

        public static void SetHandleGetter(Func<T, long> getter) => handleGetter = getter;

        public static void SetUpcasting(Func<T, long, bool> upcast) => upcasting = upcast;

        public static void AddDowncasting(Func<long, bool, T> downcast)
        {
            lock (downcasts)
                downcasts.Add(downcast);
        }

        /// <summary>
        /// The wrapper already registered for this handle, else the one a registered downcast
        /// builds (upcast when asked), else null.
        /// </summary>
        public static T TryDowncast(long handle, bool performUpcast)
        {
            lock (instances)
            {
                if (instances.TryGetValue(handle, out var weak) && weak.TryGetTarget(out var existing))
                    return existing;
            }
            Func<long, bool, T>[] candidates;
            lock (downcasts)
                candidates = downcasts.ToArray();
            foreach (var downcast in candidates)
            {
                var value = downcast(handle, performUpcast);
                if (value != null)
                    return value;
            }
            return null;
        }

        /// <summary>
        /// Registers the wrapper under its handle and runs the upcasting that sets its base handles.
        /// </summary>
        public static bool TryUpcast(T value, long handle)
        {
            if (value == null || handle == 0)
                return false;
            lock (instances)
                instances[handle] = new WeakReference<T>(value);
            return upcasting == null || upcasting(value, handle);
        }

        /// <summary>
        /// A wrapper for a handle a native call returned: null for zero, the most derived wrapper a
        /// downcast finds, else a new wrapper of this type.
        /// </summary>
        public static T CreateFromHandle(long handle)
        {
            if (handle == 0)
                return null;
            var value = TryDowncast(handle, true);
            if (value != null)
                return value;
            if (constructorFromHandle == null)
                throw new CppException("No wrapper registered for " + typeof(T).Name);
            value = constructorFromHandle(handle);
            TryUpcast(value, handle);
            return value;
        }

        public static long GetHandle(T value)
        {
            if (value == null)
                return 0;
            return handleGetter(value);
        }
    }
}
