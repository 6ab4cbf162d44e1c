/*
 * Struct that holds one pooled instance and returns it to its pool on Dispose. It can be used
 * directly as T through the implicit conversion.
 */
namespace MELVENIX.Sesam.Core.Sestra
{
    public struct PooledObject<T> : IDisposable
    {
        private T pooledObject;
        private Pool<T> pool;

        internal PooledObject(T o, Pool<T> pool)
        {
            pooledObject = o;
            this.pool = pool;
        }

        /// <summary>
        /// Reads the field directly, so a copy that has already been disposed yields default.
        /// </summary>
        public static implicit operator T(PooledObject<T> po)
        {
            return po.pooledObject;
        }

        public T Value
        {
            get
            {
                return pooledObject;
            }
        }

        public void Dispose()
        {
            pool.Return(pooledObject);
            pooledObject = default!;
            pool = null!;
        }
    }
}
