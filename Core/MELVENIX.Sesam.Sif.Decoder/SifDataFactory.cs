/*
 * Builds SifData records and returns them as ISifData; each overload reaches the constructor with
 * the same argument shape, so the name is always uppercased and padded.
 */
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Decoder;

public static class SifDataFactory
{
    public static ISifData Create(string name)
    {
        return new SifData(id: name);
    }

    public static ISifData Create(string name, IEnumerable<float> data)
    {
        return new SifData(id: name, data: data);
    }

    /// <summary>
    /// The array goes to the params constructor and is stored there without a copy.
    /// </summary>
    public static ISifData Create(string name, params double[] data)
    {
        return new SifData(id: name, data: data);
    }

    public static ISifData Create(string name, IEnumerable<double> data, string text)
    {
        return new SifData(id: name, data: data, text: text);
    }

    /// <summary>
    /// A null list is passed through unchanged and leaves TextList null.
    /// </summary>
    public static ISifData Create(string name, IEnumerable<double> data, List<string>? text)
    {
        return new SifData(id: name, data: data, textList: text);
    }
}
