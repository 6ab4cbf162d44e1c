/*
 * Gets a local file's checksum by passing the path unchanged to
 * BlobStorageHelper.GetLocalFileCheckSum.
 */
using MELVENIX.One.Compute.StorageLibrary.Azure.FileTransfer;

namespace MELVENIX.Sesam.Wind.Helpers.FileCheckSum
{
    public static class LocalFileCheckSum
    {
        public static string CheckSum(string fileName)
        {
            return BlobStorageHelper.GetLocalFileCheckSum(fileName);
        }
    }
    
}
