/*
 * Reuses instances of T. Take hands back a stored instance if the bag holds one, and otherwise
 * calls the factory. Return stores an instance for later reuse. Get wraps a taken instance so that
 * disposing the wrapper returns it. The ConcurrentBag lets several threads take and return at the
 * same time.
 */
using System.Collections.Concurrent;

namespace MELVENIX.Sesam.Core.Sestra
{
    public class Pool<T> : IDisposable
    {
        private readonly Func<T> factory;
        private readonly ConcurrentBag<T> pool = new ConcurrentBag<T>();

        public Pool(Func<T> factory)
        {
            this.factory = factory;
        }

        public T Take()
        {
            if (pool.TryTake(out T? instance))
            {
                return instance;
            }
            else
            {
                return factory();
            }
        }

        public PooledObject<T> Get() => new PooledObject<T>(Take(), this);

        public void Return(T instance)
        {
            pool.Add(instance);
        }

        public void Dispose()
        {
            // Only drops the stored references; the instances themselves are not disposed.
            pool.Clear();
        }
    }
}
