using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// A SortedDictionary that have a cache for storing the latest addition or retrieval of key and value.
/// When the cached key is retrieved again, the lookup in the underlying dictionary is not needed. 
/// The cache is also updated when adding values.
/// </summary>
public class CachedKeyValueSortedDictionary<TKey, TValue> : SortedDictionary<TKey, TValue>
{
    #region Fields
    private TKey _cachedKey;
    private TValue _cachedValue;
    private bool _hasCachedKey;
    #endregion

    #region Properties
    public new TValue this[TKey key]
    {
        get { return base[key]; }
        set
        {
            base[key] = value;
            _cachedKey = key;
            _cachedValue = value;
            _hasCachedKey = true;
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Method to see if a key exist, and if so, it returns the value.
    /// </summary>
    /// <param name="key">A key to find.</param>
    /// <param name="value">Value assigned to the key.</param>
    public new bool TryGetValue(TKey key, out TValue value)
    {
        // On an empty dictionary the lookup fails without consulting the cache, yet value still
        // receives whatever is cached: default before any hit or add, otherwise the last cached
        // value.
        if (Count <= 0)
        {
            value = _cachedValue;
            return false;
        }

        // A repeat of the last key found or added is answered from the cache and skips the tree
        // search. The keys are compared with object.Equals rather than the dictionary's comparer.
        if (_hasCachedKey && Equals(_cachedKey, key))
        {
            value = _cachedValue;
            return true;
        }

        if (base.TryGetValue(key, out value))
        {
            // Only a successful lookup replaces the cache. A miss leaves the previous key and
            // value in place.
            _cachedKey = key;
            _cachedValue = value;
            _hasCachedKey = true;
            return true;
        }

        return false;
    }

    public new bool Remove(TKey key)
    {
        _hasCachedKey = false;
        return base.Remove(key);
    }

    public new void Add(TKey key, TValue value)
    {
        // base.Add throws on a duplicate key before the cache is touched, so after a failed add
        // the cache still holds the earlier entry.
        base.Add(key, value);

        //Cache when inserted.
        _cachedKey = key;
        _cachedValue = value;
        _hasCachedKey = true;
    }
    #endregion

    #region Local methods
    /// <summary>
    /// Custom Equal method comparing two values with object.Equals.
    /// </summary>
    private static bool Equals<T>(T a, T b)
    {
        return object.Equals(a, b);
    }

    /// <summary>
    /// Method just for testing so that the non-overrided version of the string Equal-method will be used as a reference. Only for testing.
    /// </summary>
    public static bool CheckThatEqualsWork<T>(T a, T b)
    {
        return Equals(a, b);
    }
    #endregion
}
