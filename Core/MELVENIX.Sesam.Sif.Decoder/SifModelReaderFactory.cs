/*
 * Builds a model reader for one file, which opens the file at once and reads it as SIF unless told
 * otherwise.
 */
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using System.IO;

namespace MELVENIX.Sesam.Sif.Decoder
{
  public static class SifModelReaderFactory
  {
    public static ISifModelReader Create(FileInfo modelFileInfo, SifFileType modelFileType = SifFileType.SIF)
    {
      return new SifModelReader(modelFileInfo, modelFileType);
    }
  }
}
