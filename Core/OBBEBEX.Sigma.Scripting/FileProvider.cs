/*
 * Implements IFileProvider directly over System.IO.File, so Exists and OpenRead act on the local
 * file system.
 */
using System.IO;

namespace OBBEBEX.Sigma.Scripting
{
    public class FileProvider : IFileProvider
    {
        public bool Exists(string path)
        {
            return File.Exists(path);
        }

        public Stream OpenRead(string path)
        {
            return File.OpenRead(path);
        }
    }
}
