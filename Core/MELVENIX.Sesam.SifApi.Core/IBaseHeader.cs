/*
 * A named header with a Create step over a byte area at an offset, and text output.
 */
using System.IO;

namespace MELVENIX.Sesam.SifApi.Core;

public interface IBaseHeader
{
    string Name { get; }

    void Create(ref byte[] headerAreaBytes, int start);

    void Write(StreamWriter sw);
}
