/*
 * Decodes a SIN header from a stream, exposing its bytes, string, results and NSPI value.
 */
using System.IO;

namespace MELVENIX.Sesam.SifApi.Core;
public interface IHeaderReader : IHeaderAdmin
{
    int DecodeSinHeader(ref Stream sinFileStream);
    bool ResultsFound { get; }
    byte[] HeaderAreaBytes { get; }
    string HeaderAreaString { get; }
    int NSPI { get; }
}
