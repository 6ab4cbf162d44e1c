/*
 * Opens an indexed model reader for a model file through SifDataReaderFactory. The second overload
 * also returns the file name without its directory, for example "model.sif" for "dir/model.sif".
 */
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FatigueResultMapper

{
    public static class FatigueHelpers
    {
        public static ISifDataReader GetIndexedModel(string modelFile, string userFolder) => SifDataReaderFactory.GetIndexedModelBase(userFolder, modelFile, false);
        public static ISifDataReader GetIndexedModel(string modelFile, string userFolder, out string name)
        {
            FileInfo fileInfo = new FileInfo(modelFile);
            name = fileInfo.Name;
            return SifDataReaderFactory.GetIndexedModelBase(userFolder, modelFile, false);
        }
    }
}
