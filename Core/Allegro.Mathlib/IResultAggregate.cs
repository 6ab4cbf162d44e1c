/*
 * Collects key and value pairs, exposing the keys and the values as separate lists.
 */
namespace Allegro.Mathlib;

using System.Collections.Generic;

public interface IResultAggregate<KeyType, ValueType>
{
    void Add( KeyType key, ValueType value );

    IList<KeyType> Keys
    {
        get;
    }

    IList<ValueType> Values
    {
        get;
    }
}
