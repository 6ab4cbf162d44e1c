namespace Allegro.Mathlib;

using System.Collections;
using System.Collections.Generic;
using Allegro.MathInterface;

public interface ITaskData : IEnumerable
{
    /// <summary>
    /// Untyped variables accessed by name; HasVariable checks whether one exists.
    /// </summary>
    object this[string varName]
    {
        get; set;
    }

    bool HasVariable( string varName );

    Dictionary<string, object> Variables
    {
        get;
    }
}

/// <summary>
/// Bundles together a number of variables.
/// </summary>
/// <typeparam name="T">the type of the variables.</typeparam>
public interface ITaskData<T> : IEnumerable<T>
{
    T this[string varName]
    {
        get; set;
    }

    bool HasVariable( string varName );

    Dictionary<string, T> Variables
    {
        get;
    }
}

/// <summary>
/// A collection of named task data items.
/// </summary>
public interface IDataCollection
{
    ITaskData this[string dataItemName]
    {
        get; set;
    }

    /// <summary>
    /// Item in the named data entry, looked up by data name and object name.
    /// </summary>
    object this[string dataItemName, string objectName]
    {
        get; set;
    }

    bool HasData( string dataItemName );

    Dictionary<string, ITaskData> Items
    {
        get;
    }
}

/// <summary>
/// Maps variable names to their bindings and indices.
/// </summary>
public interface ITaskMap
{
    List<VariableBinding> VariableBindings
    {
        get;
    }

    bool HasVariable( string varId );

    /// <summary>
    /// Absolute index of the variable in the integration vectors.
    /// </summary>
    int IndexForVariable( string varId );

    VariableBinding this[int varIndex]
    {
        get;
    }

    VariableBinding this[string varId]
    {
        get;
    }

    void AddVariableBinding( VariableBinding varBinding );

    /// <summary>
    /// Resolves the bindings once all of them have been added.
    /// </summary>
    void Bind();
}
