/*
 * Builds a random file name in the temp folder and, when asked, creates it as an empty file whose
 * handle is closed at once.
 */
using System.IO;

namespace MELVENIX.Sesam.Wind.Helpers.File
{
    public static class RandomFile
    {
        public static string RandomTempFilePath(bool createDummyFile = false)
        {
            var filePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            if (createDummyFile)
            {
                using (System.IO.File.Create(filePath))
                {
                }
            }
            return filePath;
        }
    }
}
