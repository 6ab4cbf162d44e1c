namespace Allegro.Mathlib;

using System.Collections.Generic;
using System.IO;

/// <summary>
/// Stores x together with the y vector for that x.
/// </summary>
public interface IResultset
{
    /// <summary>
    /// Every y added must have the same length, given by Dimension.
    /// </summary>
    void AddData( double x, double[] y );

    /// <summary>
    /// The number of stored pairs (index, vector).
    /// </summary>
    int Length
    {
        get;
    }

    /// <summary>
    /// The common dimension of all stored vectors.
    /// </summary>
    int Dimension
    {
        get;
    }

    /// <summary>
    /// The array of index entries.
    /// </summary>
    double[] x
    {
        get;
    }

    /// <summary>
    /// The array of vectors contained in this table.
    /// </summary>
    double[][] y
    {
        get;
    }

    List<VariableBinding> VariableBindings
    {
        get; set;
    }

    void Write( TextWriter writer );

    /// <summary>
    /// Writes resampled output with step dy along indexColumn, using a log scale when requested.
    /// </summary>
    void Write( TextWriter writer, double dy, int indexColumn, bool logarithmicInterval );
}
