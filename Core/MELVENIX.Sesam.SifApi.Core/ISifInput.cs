/*
 * Reads named data from a disposable input: all entries, entries selected by integer ids, or text,
 * plus a long count per name.
 */
namespace MELVENIX.Sesam.SifApi.Core
{
    using System;
    using System.Collections.Generic;

    public interface ISifInput : IDisposable
    {
        int Diagnostic { get; }

        List<ISifData> ReadAllData(string name);
        /// <summary>
        /// With params, ids may be passed as separate arguments or left out, which gives an empty
        /// array.
        /// </summary>
        List<ISifData> ReadData(string name, params int[] id);
        List<ISifData> ReadTextData(string name, params int[] id);
        string ReadText(string name, params int[] id);

        long GetCount(string name);
    }
}
