/*
 * Reads result data as nested ISifData lists, either directly with two flags or through an
 * ISifReader.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

public interface IResultFileReader
{
    List<List<ISifData>> Read(bool femOnSiu = false, bool bResultReader = false);
    List<List<ISifData>> ReadSifBasic(ISifReader reader);
}
