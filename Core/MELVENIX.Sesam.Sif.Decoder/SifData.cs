/*
 * One named data record: the identifier is uppercased and right-padded to eight characters, longer
 * names are kept whole, and values are held as doubles, with an optional text list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

[Serializable]
[DebuggerDisplay("Ident = {Ident}")]
public class SifData : ISifData, ISifDataBase
{
    public SifData(string id)
    {
        Ident = id.ToUpperInvariant().PadRight(8);
    }

    public SifData(string id, params double[] data)
    {
        Ident = id.ToUpperInvariant().PadRight(8);
        // The array passed in is stored as given, so it stays shared with the caller.
        Data = data;
    }

    public SifData(string id, IEnumerable<float> data)
    {
        Ident = id.ToUpperInvariant().PadRight(8);
        // Floats are widened to double into a new array.
        Data = data.Select(i => (double)i).ToArray();
    }

    public SifData(string id, IEnumerable<double> data)
    {
        Ident = id.ToUpperInvariant().PadRight(8);
        Data = data.Select(i => i).ToArray();
    }

    public SifData(string id, IEnumerable<double> data, string text)
    {
        Ident = id.ToUpperInvariant().PadRight(8);
        Data = data.Select(i => i).ToArray();
        TextList = new List<string> { text };
    }

    public SifData(string id, IEnumerable<double> data, List<string> textList)
    {
        Ident = id.ToUpperInvariant().PadRight(8);
        Data = data.Select(i => i).ToArray();
        TextList = textList;
    }

    public string Ident { get; }
    public double[] Data { get; set; }

    public void SetData(IEnumerable<double> data)
    {
        Data = data.ToArray();
    }

    public void SetData(IEnumerable<float> data)
    {
        Data = data.Select(i => (double)i).ToArray();
    }

    public override string ToString()
    {
        return Ident.ToUpperInvariant();
    }

    public double this[int i]
    {
        get
        {
            // Reads past the end give 0 instead of throwing; writes past the end still throw, as
            // usual for an array.
            if (i >= Data.Length) return 0;
            return Data[i];
        }
        set { Data[i] = value; }
    }

    public List<string>? TextList { get; set; }
}
