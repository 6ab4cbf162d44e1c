using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Identifier, numeric values and text lines of one data card.
/// </summary>
public interface ISifDataBase
{
    string Ident { get; }

    /// <summary>
    /// Is the same as for Data except that the count on ISifData can be larger
    /// than the count in data.
    /// Is needed in order to sort order => Not ok to change, see explanation in documentation
    /// </summary>
    double[] Data { get; }
    /// <summary>
    /// Text lines are kept apart from the numeric values.
    /// </summary>
    List<string> TextList { get; set; }
}

/// <summary>
/// Card whose values can be read and written by field index.
/// </summary>
public interface ISifData : ISifDataBase, ISifTextData
{
    /// <summary>
    /// Is the same as SifFieldIndex
    /// </summary>
    double this[int i] { get; set; }

    void SetData(IEnumerable<double> data);
    void SetData(IEnumerable<float> data);

    string ToString();
}
