using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Represents a set of results with title and textual description.
/// </summary>
public class ResultSet
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ResultSet"/> class.
    /// </summary>
    /// <param name="results">The results.</param>
    /// <param name="title">The title to be displayed in the user interface.</param>
    public ResultSet(object results, string title)
    {
        // Results is held as a plain object; its shape is up to the consumer.
        Title = title;
        Results = results;
    }

    /// <summary>
    /// Gets the title of the result set.
    /// </summary>
    public string Title { get; private set; }

    /// <summary>
    /// Gets the result object.
    /// </summary>
    public object Results { get; private set; }

    /// <summary>
    /// Gets a list of result sets contained in this result set.
    /// </summary>
    public IList<ResultSet> SubResultSets { get; set; }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns><see cref="Title"/>.</returns>
    public override string ToString()
    {
        // The title is what list-style views show for the set.
        return Title;
    }
}
