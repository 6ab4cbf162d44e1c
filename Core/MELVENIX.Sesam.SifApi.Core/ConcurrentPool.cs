using System;
using System.Collections.Concurrent;

namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// A pool of instances that are currently available or need to be created.
/// </summary>
public class ConcurrentPool<T>
    where T : class
{
    /// <summary>
    /// Factory method for the instances.
    /// </summary>
    private readonly Func<T> _factoryMethod;

    /// <summary>
    /// Stack of the instances that the pool contains.
    /// </summary>
    private readonly ConcurrentStack<T> _pool;

    /// <summary>
    /// constructor which accepts a factory method that returns a T
    /// </summary>
    /// <param name="factoryMethod">Function which will return a new instance of T when called.</param>
    public ConcurrentPool(Func<T> factoryMethod)
    {
        _factoryMethod = factoryMethod;
        // A stack hands back the most recently checked-in instance first.
        _pool = new ConcurrentStack<T>();
    }

    #region " Public Functions "

    /// <summary>
    /// Never blocks and has no size cap. Each checkout from an empty pool calls the factory, so the
    /// number of live instances can exceed the number ever checked in. Returned objects are reused
    /// as they are, so any reset is up to the caller or an override of CheckIn.
    /// </summary>
    public T CheckOut()
    {
        // try to get an instance of T from the pool. If it's empty, then create a new one using
        // the factory method.
        if (!_pool.TryPop(out var item))
        {
            return _factoryMethod();
        }

        return item;
    }
    #endregion

    #region Virtual Methods
    /// <summary>
    /// CheckIn method
    /// </summary>
    public virtual void CheckIn(T instance)
    {
        // for the generic case, we can just add it to the top of the pool
        // but if we have special needs, then this method can be overridden.
        _pool.Push(instance);
    }

    #endregion
}
